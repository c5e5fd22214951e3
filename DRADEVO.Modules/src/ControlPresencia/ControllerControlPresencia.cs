/*
 * Execute shows the IViewControlPresencia view with this controller as its data context.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules.ControlPresencia
{
    public class ControllerControlPresencia : Controller, IControllerControlPresencia
    {
        public IViewControlPresencia View { get; private set; }

        public void Execute(object args)
        {
            View = Container.Instance.Get<IViewControlPresencia>();
            ((IRegion)View).DataContext = this;
            ViewManager.ShowView(View);
            View.ShowRegionControlPresencia();
        }

        /// <summary>
        /// Undoes Execute in reverse order before the base close, so it expects Execute to have set
        /// View.
        /// </summary>
        public override void Close(object args)
        {
            ((IRegion)View).DataContext = null;
            ViewManager.HideView(View);
            base.Close(args);
        }
    }
}
