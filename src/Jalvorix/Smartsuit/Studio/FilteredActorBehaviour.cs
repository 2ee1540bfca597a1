/*
 * Forwards a FilteredActor's before-filter and after-filter frame callbacks to UnityEvents
 * assigned in the inspector. The actor is looked up afresh through the parent SmartsuitStudioActor
 * on each access. InitializeIfNecessary runs on enable, on start and every frame, so the
 * subscription follows whichever FilteredActor currently sits under that actor. When the found
 * provider differs from the cached one, the old subscription is released before the new one is
 * added, so a handler is never attached twice to the same provider.
 */
using System;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public class FilteredActorEvent : UnityEvent<FilteredActor.FilterEventState>
    {
    }

    public class FilteredActorBehaviour : MonoBehaviour
    {
        private FilteredActor _provider;

        [SerializeField]
        private FilteredActorEvent _afterFilterApplied;

        [SerializeField]
        private FilteredActorEvent _beforeFilterApplied;

        /// <summary>
        /// Provider is not saved locally, as we can change studio actor
        /// </summary>
        private FilteredActor Provider => !Actor ? null : Actor.GetComponentInChildrenPerformance<FilteredActor>();

        /// <summary>
        /// We are trying to find SmartSuitStudioActor
        /// </summary>
        private SmartsuitStudioActor Actor => this.GetComponentInParentPerformance<SmartsuitStudioActor>();

        private void OnEnable()
        {
            InitializeIfNecessary();
        }

        private void OnDisable()
        {
            Release();
        }

        private void Start()
        {
            InitializeIfNecessary();
        }

        private void Update()
        {
            InitializeIfNecessary();
        }

        private void InitializeIfNecessary()
        {
            // Unity's overloaded equality treats a destroyed provider as null, so a destroyed
            // cached provider and a missing new one compare equal and the method returns here.
            if (_provider == Provider)
            {
                return;
            }

            Release();

            _provider = Provider;
            if (!_provider)
            {
                throw new UnityException("Can't find FilteredActor");
            }

            _provider.OnFilterAfterFrameApplied += this.AfterFilters;
            _provider.OnFilterBeforeFrameApplied += this.BeforeFilters;
        }

        private void Release()
        {
            if (!_provider)
            {
                return;
            }

            _provider.OnFilterAfterFrameApplied -= AfterFilters;
            _provider.OnFilterBeforeFrameApplied -= BeforeFilters;
            // Clearing the cache lets the next InitializeIfNecessary, after the object is enabled
            // again, subscribe once more.
            _provider = null;
        }

        private void AfterFilters(FilteredActor.FilterEventState state)
        {
            _afterFilterApplied.Invoke(state);
        }

        private void BeforeFilters(FilteredActor.FilterEventState state)
        {
            _beforeFilterApplied.Invoke(state);
        }
    }
}
