// Stand-in for the Silverlight Toolkit's ListBoxDragDropTarget and its drag events (System.Windows.Controls.Toolkit).
using System;
using System.Windows;
using System.Windows.Controls;
using Silverlight.Hosting;

namespace System.Windows.Controls
{
    public class ListBoxDragDropTarget : ContentControl, IDragSource
    {
        public event EventHandler<ItemDragEventArgs> ItemDragStarting;
        public event EventHandler<ItemDragEventArgs> ItemDroppedOnTarget;
        public event Microsoft.Windows.DragEventHandler ItemDroppedOnSource;

        void IDragSource.HostDrag(int from, int to)
        {
            var list = (ListBox)Content;
            var drag = new ItemDragEventArgs();
            if (ItemDragStarting != null) ItemDragStarting(this, drag);
            if (!AllowDrop) return;
            object item = list.Items[from];
            list.Items.RemoveAt(from);
            list.Items.Insert(to, item);
            if (ItemDroppedOnSource != null) ItemDroppedOnSource(this, new Microsoft.Windows.DragEventArgs());
            if (ItemDroppedOnTarget != null) ItemDroppedOnTarget(this, drag);
        }
    }

    /// <summary>
    /// Empty here, unlike the Toolkit's version with dragged data and a Cancel flag, so handlers
    /// can neither read the items nor stop the move.
    /// </summary>
    public class ItemDragEventArgs : RoutedEventArgs
    {
    }
}

namespace Microsoft.Windows
{
    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public sealed class DragEventArgs : RoutedEventArgs
    {
    }
}
