using System;
using System.Threading.Tasks;

namespace Evnenor.MobileCore
{
    /// <summary>
    /// Base of the view models: a busy flag and a status text the pages bind to.
    /// </summary>
    public class BaseViewModel : BaseNotifyPropertyChanged
    {
        bool _isBusy;
        string _status;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetPropertyChanged(ref _isBusy, value); }
        }

        public string Status
        {
            get { return _status; }
            set { SetPropertyChanged(ref _status, value); }
        }

        /// <summary>
        /// Starts the task if it is not started yet and awaits it; a failure is swallowed.
        /// </summary>
        protected Task RunSafe(Task task)
        {
            return task.RunSafe();
        }
    }

    /// <summary>
    /// Marks the view model busy for the lifetime of the instance.
    /// </summary>
    public class ModelBusy : IDisposable
    {
        readonly BaseViewModel _viewModel;

        public ModelBusy(BaseViewModel viewModel)
        {
            _viewModel = viewModel;
            _viewModel.IsBusy = true;
        }

        public void Dispose()
        {
            _viewModel.IsBusy = false;
        }
    }
}
