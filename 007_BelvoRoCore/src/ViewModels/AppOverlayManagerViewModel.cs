/*
 * Keeps the single overlay object the app currently shows, if any. ApplyOverlay and ClearOverlay
 * both pass through the private Overlay setter, which notifies bindings of Overlay and of the
 * derived HasOverlay.
 */
using System;
using System.ComponentModel;

namespace BelvoRo.Core.ViewModels
{
	public sealed class AppOverlayManagerViewModel : INotifyPropertyChanged
	{
		#region Internal Data Members

		private Object mOverlay;

		#endregion

		public Object Overlay
		{
			get
			{
				return mOverlay;
			}
			private set
			{
				mOverlay = value;
				UpdateProperty ("Overlay");
				UpdateProperty ("HasOverlay");
			}
		}

		public Boolean HasOverlay
		{
			get
			{
				// Derived from the field, so ApplyOverlay(null) has the same effect as
				// ClearOverlay.
				return mOverlay != null;
			}
		}

		public AppOverlayManagerViewModel () : base ()
		{
			mOverlay = null;
		}

		public void ApplyOverlay (Object viewModel)
		{
			Overlay = viewModel;
		}

		public void ClearOverlay ()
		{
			Overlay = null;
		}

		#region INotifyPropertyChanged Implementation

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Private Helper Methods

		private void UpdateProperty (String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged (this, new PropertyChangedEventArgs (propertyName));
			}
		}

		#endregion
	}
}
