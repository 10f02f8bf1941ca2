using FENVIVIK.DVI.GUI.ManagedObjects;
using FENVIVIK.DRSS.Platform;

namespace FENVIVIK.DVI.GUI.ControlInitializers
{
	/// <summary>
	/// Binds the active-objects list control to the registry's GetActiveObjects as its data source.
	/// </summary>
	public class ActiveObjectsControlInitializer
	{
		/// <summary>
		/// The page control for which this initializer was designed.
		/// </summary>
		private RefreshableManagedObjectListViewControl ctrActiveObjectsPageControl;

		/// <summary>
		/// The platform skeleton/stub registry from which information will be retrieved.
		/// </summary>
		private PlatformStubSkeletonRegistry pssRemoteRegistry;

		public ActiveObjectsControlInitializer(RefreshableManagedObjectListViewControl	ctrActiveObjectsPageControl,
												PlatformStubSkeletonRegistry			pssRemoteRegistry)
		{
			// Save off the associated controls & portal interfaces.
			this.ctrActiveObjectsPageControl	= ctrActiveObjectsPageControl;
			this.pssRemoteRegistry		= pssRemoteRegistry;
		}

		public void 
		InitializeControl()
		{
			// The registry method is passed as a delegate, so the control fetches fresh objects on
			// each refresh; "AO" is the control's tag.
			this.ctrActiveObjectsPageControl.InitializeControl(null, "AO", new ManagedObjectProducerDelegate(this.pssRemoteRegistry.GetActiveObjects));
		}
	}
}
