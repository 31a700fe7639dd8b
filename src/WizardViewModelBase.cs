/*
 * Base for wizard pages: each page reports its own validity, is told through IsCurrentPage when it
 * is shown or left, and may delay or block moving on.
 */
using BootLoader.HexFile;


namespace BootLoader.ViewModel
{
    public abstract class WizardViewModelBase : BaseViewModel
    {
        private bool isCurrentPage;

        internal abstract bool IsValid();

        public bool IsCurrentPage
        {
            get { return isCurrentPage; }
            set
            {
                // Equal values return early, so the hook runs only on a real change.
                if (value == isCurrentPage) return;

                isCurrentPage = value;
                OnCurrentPageChanged();
                OnPropertyChanged("IsCurrentPage");
            }
        }

        internal virtual void OnCurrentPageChanged()
        {
        }

        internal virtual TryGoNextEnum TryGoNext(GoNextDelegate goNextDelegate)
        {
            return TryGoNextEnum.OK;
        }
    }
}
