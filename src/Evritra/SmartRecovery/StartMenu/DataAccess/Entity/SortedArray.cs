namespace Evritra.SmartRecovery.StartMenu.DataAccess.Entity
{
    /// <summary>
    /// One name of the menu config, in the config's order.
    /// </summary>
    public class SortedArray
    {
        public string Name { get; set; }
    }
}
