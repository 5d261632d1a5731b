using System.Runtime.InteropServices;
using System.Configuration.Install;

namespace SDKOCPrintGUI
{
	/// <summary>
	/// This class defines the implementation for the 'installer' class internally used by the
	/// .NET framework to install and uninstall the assembly if instructed.
	/// </summary>
	[ComVisible(false)]
	[System.ComponentModel.RunInstallerAttribute(true)]
	public class InstallHelper : System.Configuration.Install.Installer
	{
		/// <summary>
		/// The installer runtime finds this class through RunInstallerAttribute and needs a public
		/// parameterless constructor to create it.
		/// </summary>
		public InstallHelper() : base (){}

		/// <summary>
		/// This routine registers the application for COM.
		/// </summary>	
		/// <param name="stateSaver">Stores the state of this object</param>
		public override void Install(System.Collections.IDictionary stateSaver)
		{	
			// Do the base stuff
			base.Install (stateSaver);

			// Create the registration services object
			System.Runtime.InteropServices.RegistrationServices objRegService = new System.Runtime.InteropServices.RegistrationServices();

			// Register for COM
			if (objRegService.RegisterAssembly(this.GetType().Assembly,System.Runtime.InteropServices.AssemblyRegistrationFlags.SetCodeBase)==false)
				throw new System.Configuration.Install.InstallException("Failed To Register for COM");
		}		

		
		/// <summary>
		/// This routine unregister the assembly from COM.
		/// </summary>	
		/// <param name="savedState">Stores the state of this object</param>
		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			// Do the base stuff
			base.Uninstall(savedState);

			// Create the registration services object
			System.Runtime.InteropServices.RegistrationServices objRegService = new System.Runtime.InteropServices.RegistrationServices();

			// Unregister from COM
			if (objRegService.UnregisterAssembly(this.GetType().Assembly)==false)
				throw new System.Configuration.Install.InstallException("Failed To Unregister for COM");
		}
	}					
}
