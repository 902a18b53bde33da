/*
 * Hosts a snapin window in a user control by reparenting the snapin's native window handle into
 * the control and sizing it to the client area. The snapin is either passed in ready-made or built
 * from XML. When built from XML, the first node matched by //Snapin goes to
 * TypeFactory.CreateObject and the result is initialized with the app shell. Either way the native
 * window is then parented and positioned, and the Move and Resize handlers repeat the positioning.
 * The caption, icon index and XML properties forward to the snapin and return empty or -1 while
 * none is held.
 */
using System;
using System.ComponentModel;     
using System.Windows.Forms;      
using System.Drawing;
using System.Runtime.InteropServices;
using Sage.Activation;
using Sage.UI.WindowsAPI;
using System.Xml;

namespace Sage.UI.AppShell
{
	// Encapsulate useful ISnapinWindow behavior in a base class derived from, System.Windows.Forms, UserControl
	// to facilitate host initialization and management via the ISnapinWindow interface.  Embed
	// the SnapinWindow object (derived from UserControl) into our user interface and leverage
	// useful container behavior.
	[ComVisible(false)]
	public class SnapinWindow : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// A null shell or a null or empty XML string throws ArgumentNullException. XML with no
		/// Snapin node throws ArgumentException, and malformed XML makes LoadXml throw.
		/// </summary>
		public SnapinWindow( IAppShell appshell, string xmlSnapinInfo )
		{
			InitializeComponent();

			ValidateAppShell( appshell );
			_appShell = appshell;

			ValidateXMLSnapinInfo( xmlSnapinInfo );
			InitializeFromXml( xmlSnapinInfo );
		}

		/// <summary>
		/// This path sets no app shell and does not call the snapin's Initialize; the snapin is
		/// used as given.
		/// </summary>
		public SnapinWindow( ISnapinWindow snapin )
		{
			InitializeComponent();

			ValidateSnapin( snapin );
			_snapin = snapin;
			InitializeSnapinWindow();
		}

		// 
		// Clean up any resources being used.
		// 
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Move is wired to the same handler as Resize, so the snapin window is repositioned on
		/// either event.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// SnapinWindow
			// 
			this.Name = "SnapinWindow";
			this.Size = new System.Drawing.Size(150, 144);
			this.Move += new System.EventHandler(this.SnapinWindow_Resize);
			this.Resize += new System.EventHandler(this.SnapinWindow_Resize);

		}

		public ISnapinWindow ContainedSnapin
		{
			get { return _snapin; }
		}

		public string WindowTitle
		{
			get 
			{ 
				string retVal = string.Empty;

				if (_snapin != null)
				{
					retVal = _snapin.WindowCaption;
				}

				return retVal;
			}
		}

		public int IconIndex
		{
			get 
			{ 
				int iconIndex = -1;

				if (_snapin != null)
				{
					iconIndex =_snapin.IconIndex;
				}

				return iconIndex;
			}
		}


		public string Xml
		{
			get 
			{ 
				string xml = string.Empty;

				if (_snapin != null)
				{
					xml = _snapin.Xml;
				}

				return xml;
			}
		}
	
		/// <summary>
		/// Runs the same validation and creation steps as the XML constructor, on a control that
		/// already exists.
		/// </summary>
		public void Initialize( IAppShell appshell, string xmlSnapinInfo )
		{
			ValidateAppShell( appshell );
			_appShell = appshell;

			ValidateXMLSnapinInfo( xmlSnapinInfo );
			InitializeFromXml( xmlSnapinInfo );
		}

		private void InitializeFromXml( string xmlSnapinInfo )
		{
			XmlNode snapinNode = this.GetSnapinNode( xmlSnapinInfo );
			InitializeFromXml( snapinNode );
		}

		// helper function that will initialize the SnapinWindow from snapin:
		private void InitializeSnapinWindow()
		{
			this.SetSnapinWindowParent();
			this.SetSnapinWindowSizeAndPosition();
		}

		/// <summary>
		/// _appShell must be set before this runs, because the new snapin is initialized with it
		/// before its window is parented.
		/// </summary>
		private void InitializeFromXml( XmlNode snapinInfo )
		{
			_snapin = (ISnapinWindow)TypeFactory.CreateObject( snapinInfo );
			_snapin.Initialize( _appShell );

			// set the parent window for the snapin to the window handle.
			this.SetSnapinWindowParent();

			// resize snapin to our window size.
			this.SetSnapinWindowSizeAndPosition();	
		}

		protected XmlNode GetSnapinNode( string xmlSnapinInfo )
		{
			XmlNode node = null;

			// wrap xml in backend XmlDocument object, used for retrieving relevant nodes via xpath.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml( xmlSnapinInfo );

			// The //Snapin query matches a Snapin element at any depth; only the first one in
			// document order is used.
			node = doc.SelectSingleNode( XPATH_SNAPIN_NODE_QUERY );
			if ( node == null )
			{
				throw new ArgumentException( Strings.NoSnapinNodeFoundInXmlSnapinInfo );
			}

			return node;
		}

		private void SetSnapinWindowParent()
		{
			if ( _snapin != null )
			{	
				Win32Window win = new Win32Window( _snapin.WindowHandle );
				// Reading this.Handle creates the control's native handle if needed, so the snapin
				// can be parented before the control is shown.
				win.SetParent( this.Handle );
			}
		}

		private void SetSnapinWindowSizeAndPosition()
		{
			if ( _snapin != null )
			{
				Win32Window win = new Win32Window( _snapin.WindowHandle );
				// The snapin is placed at the client rectangle's location and size, so it fills
				// the control's client area.
				win.PositionWindow( this.ClientRectangle.Location.X, this.ClientRectangle.Location.Y, 
					this.ClientRectangle.Size.Width, this.ClientRectangle.Size.Height );
			}
		}

		private void SnapinWindow_Resize(object sender, System.EventArgs arguments)
		{
			this.SetSnapinWindowSizeAndPosition();
		}

		private void ValidateAppShell( IAppShell appshell )
		{
			if ( appshell == null )
			{
				throw new ArgumentNullException( "appshell", Strings.NullAppShellInterfacePassedToSnapin );
			}
		}
		private void ValidateXMLSnapinInfo( string xmlSnapinInfo )
		{
			if ( ( xmlSnapinInfo == null ) || ( xmlSnapinInfo.Length == 0 ) )
			{
				throw new ArgumentNullException( "xmlSnapinInfo", Strings.EmptyOrNullSnapinInfoXmlPassedToSnapin );
			}
		}

		private void ValidateSnapin( ISnapinWindow snapin )
		{
			if ( snapin == null )
			{
				throw new ArgumentNullException( "snapin", Strings.NullSnapinInterfacePassedToSnapin );
			}
		}

		// private members
		private ISnapinWindow		_snapin		= null;
		private IAppShell			_appShell	= null;

		private System.ComponentModel.Container components = null;

		private string XPATH_SNAPIN_NODE_QUERY = "//Snapin";
	}
}
