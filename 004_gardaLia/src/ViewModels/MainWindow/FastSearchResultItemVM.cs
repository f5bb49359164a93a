/*
 * Marks results from fast search by reporting DialSource.FastSearch for dialing.
 */
using Common;
using gardaLia.Engine;

namespace gardaLia.ViewModels.MainWindow
{
    public class FastSearchResultItemVM : SearchResultItemVM
    {
        protected override DialSource GetDialSource()
        {
            return DialSource.FastSearch;
        }
    }
}
