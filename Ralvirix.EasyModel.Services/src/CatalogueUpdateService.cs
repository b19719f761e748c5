namespace Ralvirix.EasyModel.Services
{
    /// <summary>
    /// Tells whether the catalogue's parameter sets were updated from the company. The program
    /// knows no source for such an update and runs none, so they are never reported up to date
    /// (the order summary then carries the warning that they may be outdated).
    /// </summary>
    public class CatalogueUpdateService
    {
        public bool IsUpToDate { get; }
    }
}
