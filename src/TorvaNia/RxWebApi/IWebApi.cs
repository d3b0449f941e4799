namespace TorvaNia.RxWebApi
{
    /// <summary>
    /// The pharmacy's server, one property per area (each area's calls stand in WebApi.Area.cs).
    /// WebApi is the implementation registered with DependencyService.
    /// </summary>
    public interface IWebApi
    {
        IAccountApi Account { get; }
        IContactApi Contact { get; }
        ICompanyApi Company { get; }
        IStoresApi Stores { get; }
        IPatientsApi Patients { get; }
        IRefillsApi Refills { get; }
        ITransfersApi Transfers { get; }

        /// <summary>
        /// Rebuilds the client for the base URL of the current ApiProductionLevel and the app
        /// property UseProxy.
        /// </summary>
        void UpdateUrls();
    }
}
