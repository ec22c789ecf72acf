// Stand-in for UIExtenderEx (its ViewModels namespace: view model mixins): written from the mod's callers.
using TaleWorlds.Library;

namespace Bannerlord.UIExtenderEx.ViewModels
{
    public interface IViewModelMixin
    {
        void OnRefresh();
        void OnFinalize();
    }

    // Extends a view model: made for each new view model of the type, refreshed after its refresh
    // method, finalized with it. Its [DataSourceProperty] properties are the view model's too
    // (UIExtender.TryGetDataSourceValue).
    public abstract partial class BaseViewModelMixin<TViewModel> : IViewModelMixin where TViewModel : ViewModel
    {
        protected BaseViewModelMixin(TViewModel vm)
        {
            ViewModel = vm;
        }

        public TViewModel ViewModel { get; }

        public virtual void OnRefresh()
        {
        }

        public virtual void OnFinalize()
        {
        }
    }
}
