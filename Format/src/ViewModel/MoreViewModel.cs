using GalaSoft.MvvmLight;

namespace Format.ViewModel
{
    /// <summary>
    /// The "more" page: where its links point.
    /// </summary>
    public class MoreViewModel : ViewModelBase
    {
        /// <summary>
        /// Placeholder: the real site is not known.
        /// </summary>
        public string LinkHost => "https://YOUR_SITE_HOST/";
    }
}
