namespace Norvelia.Core.Client.Modules
{
    /// <summary>
    /// A part of the SDK that Manager.Init creates and loads (see the Modules enum).
    /// </summary>
    public interface IModule
    {
        /// <summary>Called once by Manager.Init, after the core settings are loaded.</summary>
        void OnLoad();

        /// <summary>Called once by Manager.Shutdown.</summary>
        void OnUnload();
    }
}
