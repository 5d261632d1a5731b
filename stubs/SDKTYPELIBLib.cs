// Stand-in for the SDK's module COM type library (SDKTYPELIBLib): the one interface SDKOCPrintGUI
// asks a module for.
namespace SDKTYPELIBLib
{
	/// <summary>
	/// A module that holds sub-modules; GetSubModules returns them as an object[].
	/// </summary>
	public interface ISDKModule2
	{
		object GetSubModules();
	}
}
