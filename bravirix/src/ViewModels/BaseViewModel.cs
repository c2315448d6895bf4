using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Managers;
using bravirix.Rest;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels
{
    /// <summary>
    /// Base of every view model: subscriptions, the signed-in user, server calls and the errors
    /// that the page's ErrorsFrame shows.
    /// </summary>
    public class BaseViewModel : ReactiveObject, IEnableLogger
    {
        protected CompositeDisposable SubscriptionDisposables { get; } = new CompositeDisposable();

        protected UserManager _userManager;

        protected IApiService _apiService;

        [Reactive] public bool IsBusy { get; set; }

        public ObservableCollection<string> Errors { get; } = new ObservableCollection<string>();

        public BaseViewModel()
        {
            _userManager = Locator.Current.GetService<UserManager>();
            _apiService = Locator.Current.GetService<IApiService>();
        }

        /// <summary>
        /// Runs a server call; a failure puts the server's error text (or the exception's
        /// message) into Errors and comes back with IsSuccess false.
        /// </summary>
        protected async Task<ApiResponse<T>> RequestApi<T>(Func<Task<string>> operation, string cacheKey = null, bool cacheForceUpdate = false)
        {
            Errors.Clear();
            ApiResponse<T> response;
            try
            {
                response = await _apiService.RequestAsync<T>(operation, cacheKey, cacheForceUpdate);
            }
            catch (Exception ex)
            {
                this.Log().Error(ex);
                response = new ApiResponse<T> { IsSuccess = false, Error = ex.Message };
            }

            if (!response.IsSuccess && !string.IsNullOrEmpty(response.Error))
            {
                Errors.Add(response.Error);
            }
            return response;
        }

        /// <summary>
        /// Errors thrown by this view model's commands are shown in Errors.
        /// </summary>
        protected void SetupErrors()
        {
            var commands = GetType().GetProperties()
                .Where(p => typeof(IHandleObservableErrors).IsAssignableFrom(p.PropertyType))
                .Select(p => p.GetValue(this) as IHandleObservableErrors)
                .Where(c => c != null)
                .Select(c => c.ThrownExceptions);

            Observable.Merge(commands.Append(ThrownExceptions))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(ex =>
                {
                    this.Log().Error(ex);
                    Errors.Add(ex.Message);
                })
                .DisposeWith(SubscriptionDisposables);
        }
    }
}
