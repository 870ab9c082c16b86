/*
 * Holds embedding settings as eleven string properties. Each one is a plain field with no
 * validation, default or change notification, so every value is null until a caller sets it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using Microsoft.Web.Media.SmoothStreaming;

namespace eldevia.silverlight.controls.classes
{
	public class EmbedParameters
	{
		private string _xapsource;
		private string _pluginwidth;
		private string _pluginheight;
		private string _skin;
		private string _scalew;
		private string _scaleh;
		private string _vidsource;
		private string _phsource;
		private string _caption;
		private string _closedcaption;
		private string _videoid;

		#region Public_Properties
		public string xapsource
		{
			get {return _xapsource;}
			set { _xapsource = value; }
		}
		/// <summary>
		/// Plugin sizes and scale factors are kept as text, and any conversion to numbers is left
		/// to the code that reads them.
		/// </summary>
		public string pluginwidth
		{
			get { return _pluginwidth; }
			set { _pluginwidth = value; }
		}
		public string pluginheight
		{
			get { return _pluginheight; }
			set { _pluginheight = value; }
		}

		public string skin
		{
			get { return _skin; }
			set { _skin = value; }
		}
		public string scalew
		{
			get { return _scalew; }
			set { _scalew = value; }
		}
		public string scaleh
		{
			get { return _scaleh; }
			set { _scaleh = value; }
		}

		public string vidsource
		{
			get { return _vidsource; }
			set { _vidsource = value; }
		}

		public string phsource
		{
			get { return _phsource; }
			set { _phsource = value; }
		}

		public string caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		/// <summary>
		/// closedcaption is a separate string from caption, and nothing here links the two values.
		/// </summary>
		public string closedcaption
		{
			get { return _closedcaption; }
			set { _closedcaption = value; }
		}

		public string videoid
		{
			get { return _videoid; }
			set { _videoid = value; }
		}

		
		#endregion


	}
}
