/*
 * Pages through the clips in the user's or team's orders on the client side. Init fetches
 * entitlements and orders, counts all clips to get the page count, shows the first page, and then
 * asks the cart functions to remove entitled items from the cart. SetPage joins the clips of every
 * order, copies the slice for the current page into the owned clips data source, and rebuilds the
 * pagination bar. The download methods fetch a clip's FBX through the API or the clip itself and
 * only log its size.
 */
using System.Threading.Tasks;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.Functions
{
    [CreateAssetMenu(
        order = 100,
        fileName = "OrderFunctions.asset",
        menuName = "Studio/Motion Library/Functions/Orders")]
    public class OrderFunctions : SerializedScriptableObject, IInit
    {
        [SerializeField] private MotionLibraryEntitlementDataSource _entitlements;

        [SerializeField] private MotionLibraryClipOrderDataSource _clipOrders;

        [SerializeField] private MotionLibraryClipDataSource _ownedClips;

        [SerializeField] private IntValuableDataSource _pagination;

        /// <summary>
        /// Used both to count pages and to cut each page's slice, so the two always agree.
        /// </summary>
        [SerializeField] private int _clipsPerPage = 12;

        /// <summary>
        /// How many page buttons the pagination bar shows at once.
        /// </summary>
        [SerializeField] private int _pagesDiameter = 12;

        /// <summary>
        /// When empty, the user's own endpoints are used; otherwise the team endpoints are called
        /// with this id.
        /// </summary>
        [SerializeField] private StringAlwaysRaiseVariable _teamId;
        
        [SerializeField] private CartFunctions _cartFunctions;

        /// <summary>
        /// 0-based index of the page being shown.
        /// </summary>
        private int _currentPage;

        private int _numberOfPages;

        private static JalvorixApi Api =>
            DependencyInitializer.Get<MotionLibraryStateStore>().Data.ApiState.JalvorixApi;

        public int CurrentPage => _currentPage;

        public bool IsNotFirstPage => _currentPage > 0;

        public bool IsNotLastPage => _currentPage < _numberOfPages - 1;

        public bool IsNotFirstPageFlip => _currentPage + 1 > _pagesDiameter;
        /// <summary>
        /// With 30 pages and a diameter of 12: 29/12 = 2, which gives 24, so this is true while the
        /// current page is below 24.
        /// </summary>
        public bool IsNotLastPageFlip => _currentPage < (Mathf.FloorToInt((_numberOfPages - 1) / _pagesDiameter)) * _pagesDiameter;

        /// <summary>
        /// Page buttons hold 1-based numbers, so one is subtracted before paging.
        /// </summary>
        public void SetPage(GameObject pageContext)
        {
            var page = pageContext.GetComponentInParentPerformance<IDataViewEntry<IntValuable>>()?.Value?.Value;
            if (page == null) return;
            SetPage((int) page - 1);
        }

        private void SetPage(int page)
        {
            // A page equal to _numberOfPages passes this check. Its start lies past the last clip,
            // so nothing is added and the owned clips list becomes empty.
            if (page < 0 || page > _numberOfPages)
            {
                return;
            }

            _currentPage = page;
            // Rebuilt on every call from all orders, in order.
            var allClips = new System.Collections.Generic.List<MotionLibraryClip>();
            foreach (var order in _clipOrders)
            {
                allClips.AddRange(order.clips);
            }

            // Page 2 with 12 clips per page and 30 clips: start 24, end 36 clamped to 30, so 6
            // clips are shown.
            var start = _currentPage * _clipsPerPage;
            var end = (_currentPage + 1) * _clipsPerPage;
            if (end > allClips.Count) end = allClips.Count;

            var result = new System.Collections.Generic.List<MotionLibraryClip>();
            for (int i = start; i < end; i++) result.Add(allClips[i]);
            _ownedClips.SyncWith(result);

            UpdatePaginationBar(_currentPage, _numberOfPages);
        }

        public void SetPreviousPage()
        {
            SetPage(_currentPage - 1);
        }

        public void SetNextPage()
        {
            SetPage(_currentPage + 1);
        }

        public void SetFirstPage()
        {
            SetPage(0);
        }

        public void SetLastPage()
        {
            SetPage(_numberOfPages - 1);
        }

        [Button]
        public async Task Init()
        {
            await RefreshEntitlements();
            await RefreshOrders();
            await _cartFunctions.RemoveEntitlementsFromCart();
        }

        private async Task RefreshEntitlements()
        {
            if (_teamId.IsNullOrEmpty())
            {
                _entitlements.SyncWith(await Api.GetEntitlements());
            }
            else
            {
                _entitlements.SyncWith(await Api.GetTeamEntitlments(_teamId.Value));
            }
        }

        private async Task RefreshOrders()
        {
            if (_teamId.IsNullOrEmpty())
            {
                _clipOrders.SyncWith(await Api.GetOrders());
            }
            else
            {
                _clipOrders.SyncWith(await Api.GetTeamOrders(_teamId.Value));
            }

            // A float keeps the division from truncating: 25 clips / 12 = 2.08, rounded up to 3
            // pages. With no clips there are 0 pages, and SetPage(0) still passes its check and
            // shows an empty list.
            float totalNumberOfClips = 0;
            foreach (var order in _clipOrders)
            {
                totalNumberOfClips += order.clips.Count;
            }
            _numberOfPages = Mathf.CeilToInt(totalNumberOfClips / _clipsPerPage);
            SetPage(0);
        }

        private void UpdatePaginationBar(int currentPage, int totalPages)
        {
            // Here the cast comes before the division, and the floor takes the block start.
            // Current page 13 with a diameter of 12 gives 12; it is then shifted back and clamped
            // the same way as in the search bar.
            int firstPageToUse = Mathf.FloorToInt((float) currentPage / _pagesDiameter) * _pagesDiameter;

            if (totalPages < firstPageToUse + _pagesDiameter)
            {
                firstPageToUse = totalPages - _pagesDiameter;
            }

            int lastPageToUse = firstPageToUse + _pagesDiameter;

            if (firstPageToUse < 0)
            {
                firstPageToUse = 0;
            }

            // The bar is cleared and rebuilt from scratch on every call.
            _pagination.Clear();
            for (int i = firstPageToUse; i < lastPageToUse; i++)
            {
                _pagination.Add(new IntValuable
                {
                    Value = i + 1
                });
            }
        }

        /// <summary>
        /// Fetches a download URL for the item from the user or team endpoint, then fetches the FBX
        /// from it. The callback only logs the size.
        /// </summary>
        internal async void DownloadClip(string itemId)
        {
            string url = null;
            if (_teamId.IsNullOrEmpty())
            {
                url = await Api.DownloadUserMotionAsset(itemId);
            }
            else
            {
                url = await Api.DownloadTeamMotionAsset(itemId, _teamId.Value);
            }


            DependencyInitializer.Get<IFetchController>().FetchFbx(url, (data) =>
            {
                Debug.Log("Got fbx of size: " + data.Length);
            });
        }

        /// <summary>
        /// Finds the clip from the clicked entry and downloads it through the clip's own GetFbx.
        /// </summary>
        public async void DownloadClips(GameObject target)
        {
            var entity = target.GetComponentInParentPerformance<IDataViewEntry<MotionLibraryClip>>()?.Value;
            if (entity != null)
            {
                DownloadClip(entity);
            }
        }

        private void DownloadClips(System.Collections.Generic.IEnumerable<MotionLibraryClip> clips)
        {
            clips.ForeachAct(DownloadClip);
        }

        /// <summary>
        /// The callback logs the byte count, or -1 when no data came back.
        /// </summary>
        private static void DownloadClip(MotionLibraryClip clip)
        {
            clip.GetFbx(fbx =>
            {
                Debug.Log($"Fbx downloaded {fbx?.Value?.Length ?? -1} bytes");
            });
        }
    }
}
