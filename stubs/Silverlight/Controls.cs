// Stand-in for Silverlight 4's System.Windows.Controls, .Controls.Primitives and .Shapes (headless, no rendering).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// Imitates Silverlight controls as plain objects with no layout or rendering. Content
    /// properties and collections adopt and release child elements, and input is simulated through
    /// internal hooks such as RaiseClick, OpenFileDialog.Next and the ChildWindow.Open list.
    /// </summary>
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }
    public enum SelectionMode { Single, Multiple, Extended }

    public sealed class UIElementCollection : PresentationFrameworkCollection<UIElement>
    {
        private readonly FrameworkElement owner;
        internal UIElementCollection(FrameworkElement owner) { this.owner = owner; }
        internal override void OnAdding(UIElement item)
        {
            if (item == null) throw new ArgumentNullException("value");
            owner.Adopt(item);
        }
        internal override void OnRemoved(UIElement item) { owner.Release(item); }
    }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        protected Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }
        internal override IEnumerable<UIElement> Kids { get { return Children; } }
    }

    public class Canvas : Panel
    {
        public static double GetLeft(UIElement element) { return (double)element.GetAttached("Canvas.Left", 0.0); }
        public static void SetLeft(UIElement element, double length) { element.SetAttached("Canvas.Left", length); }
        public static double GetTop(UIElement element) { return (double)element.GetAttached("Canvas.Top", 0.0); }
        public static void SetTop(UIElement element, double length) { element.SetAttached("Canvas.Top", length); }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class RowDefinition : DependencyObject
    {
        public RowDefinition() { Height = new GridLength(1, GridUnitType.Star); }
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition : DependencyObject
    {
        public ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star); }
        public GridLength Width { get; set; }
    }

    public sealed class RowDefinitionCollection : PresentationFrameworkCollection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : PresentationFrameworkCollection<ColumnDefinition> { }

    public class Grid : Panel
    {
        public Grid() { RowDefinitions = new RowDefinitionCollection(); ColumnDefinitions = new ColumnDefinitionCollection(); }
        public RowDefinitionCollection RowDefinitions { get; private set; }
        public ColumnDefinitionCollection ColumnDefinitions { get; private set; }
        public static int GetRow(FrameworkElement element) { return (int)element.GetAttached("Grid.Row", 0); }
        public static void SetRow(FrameworkElement element, int value) { element.SetAttached("Grid.Row", value); }
        public static int GetColumn(FrameworkElement element) { return (int)element.GetAttached("Grid.Column", 0); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetAttached("Grid.Column", value); }
    }

    [ContentProperty("Child")]
    public sealed class Border : FrameworkElement
    {
        private UIElement child;
        public UIElement Child
        {
            get { return child; }
            set { if (child != null) Release(child); if (value != null) Adopt(value); child = value; }
        }
        public Brush Background { get; set; }
        internal override IEnumerable<UIElement> Kids { get { if (child != null) yield return child; } }
    }

    public abstract class Control : FrameworkElement
    {
        protected Control() { IsEnabled = true; }
        public bool IsEnabled { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        private object content;
        public object Content
        {
            get { return content; }
            set
            {
                if (content is UIElement) Release((UIElement)content);
                if (value is UIElement) Adopt((UIElement)value);
                content = value;
            }
        }
        internal override IEnumerable<UIElement> Kids { get { if (content is UIElement) yield return (UIElement)content; } }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        private UIElement content;
        public UIElement Content
        {
            get { return content; }
            set { if (content != null) Release(content); if (value != null) Adopt(value); content = value; }
        }
        internal override IEnumerable<UIElement> Kids { get { if (content != null) yield return content; } }
    }

    public class Button : ButtonBase { }

    public class HyperlinkButton : ButtonBase { }

    public class CheckBox : ToggleButton { }

    public class RadioButton : ToggleButton
    {
        /// <summary>
        /// Buttons are grouped only by their parent Panel. The stub has no GroupName, which
        /// Silverlight also uses for grouping.
        /// </summary>
        internal override void OnCheckedChanged()
        {
            if (IsChecked != true) return;
            Panel parent = Parent as Panel;
            if (parent == null) return;
            foreach (RadioButton other in parent.Children.OfType<RadioButton>())
                if (other != this && other.IsChecked == true) other.IsChecked = false;
        }
    }

    public sealed class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
    }

    public sealed class ItemCollection : PresentationFrameworkCollection<object>
    {
        private readonly ItemsControl owner;
        internal ItemCollection(ItemsControl owner) { this.owner = owner; }
        internal override void OnAdding(object item) { if (item is UIElement) owner.Adopt((UIElement)item); }
        internal override void OnRemoved(object item) { if (item is UIElement) owner.Release((UIElement)item); }
        internal override void OnChanged() { owner.OnItemsChanged(); }
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public ItemsControl() { Items = new ItemCollection(this); }
        public ItemCollection Items { get; private set; }
        internal virtual void OnItemsChanged() { }
        internal override IEnumerable<UIElement> Kids { get { return Items.OfType<UIElement>(); } }
    }

    public class ListBox : Selector
    {
        /// <summary>
        /// Only one item can be selected here, whatever the mode, and the stub has no
        /// SelectedItems.
        /// </summary>
        public SelectionMode SelectionMode { get; set; }
    }

    public class ComboBox : Selector { }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    [ContentProperty("Text")]
    public sealed class TextBlock : FrameworkElement
    {
        public TextBlock() { Text = ""; FontSize = 11; }
        public string Text { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public class TextBox : Control
    {
        private string text = "";
        public string Text
        {
            get { return text; }
            set
            {
                value = value ?? "";
                if (text == value) return;
                text = value;
                if (TextChanged != null) Dispatcher.BeginInvoke(() => { if (TextChanged != null) TextChanged(this, new TextChangedEventArgs { OriginalSource = this }); });
            }
        }
        public bool IsReadOnly { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public event TextChangedEventHandler TextChanged;
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }

    public static class ToolTipService
    {
        public static object GetToolTip(DependencyObject element) { return element.GetAttached("ToolTipService.ToolTip", null); }
        public static void SetToolTip(DependencyObject element, object value) { element.SetAttached("ToolTipService.ToolTip", value); }
    }

    public sealed class OpenFileDialog
    {
        internal static FileInfo[] Next;

        public string Filter { get; set; }
        public bool Multiselect { get; set; }
        public IEnumerable<FileInfo> Files { get; private set; }

        /// <summary>
        /// No dialog appears. The files come from the static Next, which is set beforehand and
        /// cleared on each call; without them the result is false.
        /// </summary>
        public bool? ShowDialog()
        {
            FileInfo[] chosen = Next;
            Next = null;
            if (chosen == null || chosen.Length == 0) return false;
            Files = Multiselect ? chosen : chosen.Take(1).ToArray();
            return true;
        }
    }

    public class ChildWindow : ContentControl
    {
        internal static readonly List<ChildWindow> Open = new List<ChildWindow>();
        private bool? dialogResult;

        public bool? DialogResult
        {
            get { return dialogResult; }
            // Setting DialogResult closes the window at once. The stub has no Closing event, so a
            // close cannot be cancelled as it can in Silverlight.
            set { dialogResult = value; Close(); }
        }

        public event EventHandler Closed;

        public void Show()
        {
            if (Open.Contains(this)) return;
            dialogResult = null;
            Open.Add(this);
            SetLive(true);
        }

        public void Close()
        {
            if (!Open.Remove(this)) return;
            if (Closed != null) Closed(this, EventArgs.Empty);
            SetLive(false);
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        internal virtual void OnClick() { if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this }); }
        internal void RaiseClick() { OnClick(); }
    }

    public class ToggleButton : ButtonBase
    {
        private bool? isChecked = false;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                OnCheckedChanged();
                RoutedEventHandler h = value == true ? Checked : value == false ? Unchecked : null;
                if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        internal virtual void OnCheckedChanged() { }

        internal override void OnClick()
        {
            // There is no third state here and no IsThreeState, so a click only flips between true
            // and false.
            if (this is RadioButton) IsChecked = true;
            else IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public abstract class Selector : ItemsControl
    {
        private int selectedIndex = -1;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { Select(value < 0 || value >= Items.Count ? -1 : value); }
        }
        public object SelectedItem
        {
            get { return selectedIndex < 0 ? null : Items[selectedIndex]; }
            set { Select(Items.IndexOf(value)); }
        }
        /// <summary>
        /// Silverlight reads SelectedValue through SelectedValuePath, but here it is always the
        /// selected item.
        /// </summary>
        public object SelectedValue { get { return SelectedItem; } }
        public event SelectionChangedEventHandler SelectionChanged;

        private object last;

        private void Select(int index)
        {
            object old = SelectedItem;
            selectedIndex = index;
            object now = SelectedItem;
            last = now;
            if (Equals(old, now) && (old == null) == (now == null)) return;
            if (SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, now == null ? new object[0] : new[] { now }) { OriginalSource = this });
        }

        internal override void OnItemsChanged()
        {
            if (selectedIndex < 0) return;
            int i = Items.IndexOf(last);
            if (i >= 0) selectedIndex = i;
            else { selectedIndex = -1; object old = last; last = null; if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs(new[] { old }, new object[0]) { OriginalSource = this }); }
        }
    }
}

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        protected Shape() { StrokeThickness = 1; }
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public Stretch Stretch { get; set; }
    }

    public sealed class Path : Shape
    {
        public Geometry Data { get; set; }
    }

    public sealed class Rectangle : Shape { }

    public sealed class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}
