/*
 * Saves motion library clips as FBX files into the selected solution's motion library folder. When
 * a single clip id is set, that clip is found in the loaded search or library results and
 * downloaded unless its file exists. Otherwise the selected clips are imported in bulk. If any of
 * them is unowned, a confirmation panel opens, and `PurchaseAndImport` buys them through
 * `CartFunctions` before importing. A bulk import queues only clips whose files are missing and
 * downloads them through callbacks. When the last callback finishes, the queue and selection are
 * cleared and success is raised. File names combine the organization name, the clip name and the
 * first eight characters of the clip id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit;
using NorreNix;
using Sirenix.OdinInspector;
using Studio.Scripts.Analytics;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Variables;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.Functions
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibraryImportFunctions.asset", menuName = "Studio/Motion Library/Functions/Import")]
    public class MotionLibraryImportFunctions : SerializedScriptableObject, IInit
    {
        /// <summary>
        /// Clips whose downloads are in progress; `ImportProgress` reads it, and it is cleared when
        /// a batch finishes or on `Init`.
        /// </summary>
        [SerializeField, ReadOnly] private List<MotionLibraryClip> _importingClips = new List<MotionLibraryClip>();

        [Header("Sources")]
        [SerializeField] private MotionLibraryEntitlementDataSource _ownedClips;
        [SerializeField] private MotionLibraryClipDataSource _selectedClips;
        [SerializeField] private MotionLibraryClipDataSource _currentLoadedSearchClips;
        [SerializeField] private MotionLibraryClipDataSource _currentLoadedLibraryClips;

        [Header("Functions")]
        [SerializeField] private CartFunctions _cartFunctions;

        [Header("Events")]
        [SerializeField] private StudioEvent _openConfirmationPanel;

        [SerializeField] private SolutionVariable _solution;
        [SerializeField] private MotionLibraryClipIDVariable _singleClipIDToImport;
        [SerializeField] private MotionLibraryOrganizationDataSource _organizations;
        [SerializeField] private BoolVariable _currentlyImporting;
        [SerializeField] private FloatVariable _importProgress;
        [SerializeField] private StudioEvent _successfulImport;
        [SerializeField] private StudioEvent _unsuccessfulImport;
        [SerializeField] private BoolVariable _fileAlreadyExists;
        [SerializeField] private BoolVariable _needsPurchase;
        [SerializeField] private IStudioAnalytics _analytics;

        /// <summary>
        /// Mean of each queued clip's `FbxProgress`: two clips at 0.5 and 1.0 give 0.75, and an
        /// empty queue gives 0.
        /// </summary>
        [UsedImplicitly] public float ImportProgress => _importingClips.Count > 0 
            ? _importingClips.Sum(c => c.FbxProgress) / _importingClips.Count
            : 0.0f;

        [Button]
        public async void ImportToProject()
        {
            // Reset on every call, so the flag only reflects the current request.
            _needsPurchase.Value = false;
            
            if (!_singleClipIDToImport.IsNullOrEmpty())
            {
                // Search results are checked before library results, so a clip present in both
                // resolves to the search copy.
                var clip = _currentLoadedSearchClips.FindByStringValue(_singleClipIDToImport.Value);
                if (clip == null)
                {
                    clip = _currentLoadedLibraryClips.FindByStringValue(_singleClipIDToImport.Value);
                }

                if (clip == null)
                {
                    throw new NullReferenceException("Importing clip does not exist");
                }
                if (_solution.Value == null)
                {
                    Debug.LogError("Not selected project to import");
                    _unsuccessfulImport.Raise();
                    return;
                }
                _currentlyImporting.Value = true;
                
                _analytics.TrackMotionLibraryImportSingle();
                
                var solutionPath = _solution.Value.motionLibraryPath;
                if (!Directory.Exists(solutionPath))
                {
                    Directory.CreateDirectory(solutionPath);
                }
                
                var relativeFilePath = GetFBXFilePath(clip);
                var filePath = _solution.Value.MotionLibraryFilePath(relativeFilePath);

                // An existing file is never overwritten; the import stops and only
                // `_fileAlreadyExists` is raised.
                if (File.Exists(filePath))
                {
                    _fileAlreadyExists.Value = true;
                    _currentlyImporting.Value = false;
                    return;
                }

                _fileAlreadyExists.Value = false;

                clip.GetFbx(result =>
                {
                    File.WriteAllBytes(filePath, result.Value);
                    Debug.Log("Saved: " + filePath);
                    _currentlyImporting.Value = false;
                });
                
                return;
            }

            // True if any selected clip is not an owned entitlement; an empty selection gives
            // false and goes straight to `ImportSelected`.
            var needsPurchase = _selectedClips.DataList.Any(c => !_ownedClips.ContainsValue(c.AsValue()));
            
            _analytics.TrackMotionLibraryImportMultiple();
            
            if (needsPurchase)
            {
                _needsPurchase.Value = true;
                _analytics.TrackMotionLibraryImportMultipleConfirmationOpen();
                _openConfirmationPanel.Raise();
            }
            else
            {
                ImportSelected();
            }

        }

        /// <summary>
        /// Assumes `_importingClips` is empty on entry, since clips are appended to it; the
        /// completion path and `Init` clear it.
        /// </summary>
        private async void ImportSelected()
        {
            _currentlyImporting.Value = true;
            _importProgress.Value = 0.0f;
            
            if (_solution.Value == null)
            {
                Debug.LogError("Not selected project to import");
                _currentlyImporting.Value = false;
                _unsuccessfulImport.Raise();
                return;
            }
            
            var solutionPath = _solution.Value.motionLibraryPath;
            if (!Directory.Exists(solutionPath))
            {
                Directory.CreateDirectory(solutionPath);
            }
           
            // Only clips without an existing file are queued; ones already on disk are neither
            // downloaded nor counted.
            foreach (var clip in new List<MotionLibraryClip>(_selectedClips.DataList))
            {
                var relativeFilePath = GetFBXFilePath(clip);
                var filePath = _solution.Value.MotionLibraryFilePath(relativeFilePath);
                Debug.Log("Downloading to: " + filePath);
                if (!File.Exists(filePath))
                {
                    _importingClips.Add(clip);
                }
            }

            // With nothing to download, the import counts as an immediate success and the
            // selection is cleared.
            if (_importingClips == null ||
                _importingClips.Count == 0)
            {
                _currentlyImporting.Value = false;
                _successfulImport.Raise();
                _importingClips.Clear();
                _selectedClips.Clear();
                return;
            }
            
            int completedClips = 0;
            
            foreach (var clip in _importingClips)
            {
                // The callback builds its target path from this clip, so each download writes to
                // its own file.
                var localClip = clip;
                clip.GetFbx(result =>
                {
                    File.WriteAllBytes(_solution.Value.MotionLibraryFilePath(GetFBXFilePath(localClip)), result.Value);
                    Debug.Log("Saved: " + _solution.Value.MotionLibraryFilePath(GetFBXFilePath(localClip)));
                    
                    Interlocked.Increment(ref completedClips);
                    // The last callback to finish ends the import: with three queued clips, the
                    // third completion makes the count equal 3 and clears the queue and selection.
                    if (completedClips == _importingClips.Count)
                    {
                        _currentlyImporting.Value = false;
                        _successfulImport.Raise();
                        _importingClips.Clear();
                        _selectedClips.Clear();
                    }
                    
                });
            }
        }

        /// <summary>
        /// `CheckoutInternal` catches its own failures, so the import starts whether or not the
        /// purchase went through.
        /// </summary>
        [Button]
        public async void PurchaseAndImport()
        {
            ReportPurchase();
            await _cartFunctions.CreateAndCheckout(_selectedClips.DataList);
            ImportSelected();
        }

        /// <summary>
        /// Reports only the unowned selected clips, matching the ones `CreateAndCheckout` adds to
        /// its cart.
        /// </summary>
        private void ReportPurchase()
        {
            var cartAnalytics = new CartAnalytics();

            foreach (var clip in _selectedClips.DataList)
            {
                if (!_ownedClips.ContainsValue(clip.AsValue()))
                {
                    cartAnalytics.items.Add(new CartItemAnalytics()
                    {
                        price = clip.Price,
                        clipId = clip.ID,
                        publisherId = clip.OrganizationId
                    });
                }
            }
            
            _analytics.TrackMotionLibraryImportMultipleConfirmationCheckout(cartAnalytics);
        }

        public async Task Init()
        {
            _importingClips.Clear();
            _selectedClips.Clear();
        }

        /// <summary>
        /// The clip's organization must be in `_organizations` and its id at least eight characters
        /// long. Whitespace runs become underscores, so organization "Dance  Team", clip "Walk
        /// Cycle" and id "1a2b3c4d…" give "Dance_Team-Walk_Cycle-1a2b3c4d.fbx".
        /// </summary>
        private string GetFBXFilePath(MotionLibraryClip clip)
        {
            var organization = _organizations.FindByStringValue(clip.OrganizationId);
            var orgName = ToFileNamePart(ConvertWhitespacesToToken(organization.Name.Trim(), "_"));
            var clipName = ToFileNamePart(ConvertWhitespacesToToken(clip.Name.Trim(), "_"));
            var idName = ToFileNamePart(clip.ID.Substring(0, 8));
            var ending = ".fbx";
            return $"{orgName}-{clipName}-{idName}{ending}";
        }

        private static readonly Regex _whitespacesPattern = new Regex(@"\s+");
        
        private string ConvertWhitespacesToToken(string str, string token)
        {
            return _whitespacesPattern.Replace(str, token);
        }

        /// <summary>
        /// Every character the platform rejects in file names becomes '_', so "a/b" becomes "a_b".
        /// </summary>
        private static string ToFileNamePart(string str)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(str.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }


    }

    public class LastFilterAction
    {
        public string FilterName { get; set; }
        public bool Enabled { get; set; }
    }
}
