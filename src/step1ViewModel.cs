/*
 * First wizard page. It keeps the wizard and the wizard's connection manager, and always reports
 * itself valid, so Next is enabled from the start.
 */
namespace BootLoader.ViewModel
{
    /// <summary>
    /// Welcome page of the wizard; Next is always allowed.
    /// </summary>
    internal class step1ViewModel : WizardViewModelBase
    {
        public Valrolor.IO.ConnectionManager connectionManager;
        public BootLoaderViewModel bootLoaderViewModel;

        public step1ViewModel(BootLoaderViewModel bootLoaderViewModel)
        {
            this.bootLoaderViewModel = bootLoaderViewModel;
            this.connectionManager = bootLoaderViewModel.connectionManager;
        }

        internal override bool IsValid()
        {
            return true;
        }
    }
}
