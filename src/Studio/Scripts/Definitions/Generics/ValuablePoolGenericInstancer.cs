/*
 * Builds entry views through a queue of recycled objects instead of instantiating and destroying
 * them. Start can clear the container, then pre-creates initialPoolCount inactive views, then runs
 * the base Start so the first refresh draws from the pool. Released views go back into the queue
 * until maxPoolCount are waiting, and any beyond that are destroyed. A helper extension destroys
 * all children of a GameObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Generics;
using UnityEngine;

namespace Studio.Scripts.Definitions.Generics
{
    public class ValuablePoolGenericInstancer : ValuableGenericInstancer
    {
        private readonly Queue<IViewGeneric> poolEntries = new Queue<IViewGeneric>();
        
        [HeaderAttribute("Item Pool")] [SerializeField]
        private int initialPoolCount = 10;

        [SerializeField] private int maxPoolCount = 20;
        [SerializeField] private bool destroyChildrenOnStart = false;

        protected override void Start()
        {
            if(destroyChildrenOnStart)
            {
                // Runs before the pool is filled so the pooled views created next are not among
                // the destroyed children.
                _container.gameObject.DestroyChildren();
            }
            
            // The pool must exist before base.Start, because that Start's first refresh calls
            // CreateItem.
            InitializePool();
            base.Start();
        }

        private void InitializePool()
        {
            IViewGeneric tmp = null;
            for (int i = 0; i < initialPoolCount; i++)
            {
                tmp = InstantiateEntry();

                tmp.gameObject.SetActive(false);
                poolEntries.Enqueue(tmp);
            }
        }

        protected override IViewGeneric CreateItem()
        {
            // An empty pool falls back to a fresh instance, so the pool never caps the number of
            // views.
            if (poolEntries.Count == 0)
            {
                return InstantiateEntry();
            }
            
            return poolEntries.Dequeue();
        }

        protected override void DestroyItem(IViewGeneric item)
        {
            // With maxPoolCount 20 and 20 views already queued, the next released view is
            // destroyed rather than queued.
            if (poolEntries.Count < maxPoolCount)
            {
                item.DeInit();
                item.gameObject.SetActive(false);
                item.gameObject.name = _prefab.gameObject.name + "_Clone";
                // Moving it last keeps inactive pooled views after the active ones in the
                // container.
                item.transform.SetAsLastSibling();
                poolEntries.Enqueue(item);
            }
            else
            {
                base.DestroyItem(item);
            }
        }
    }

    public static class HelperFunctions
    {
        public static void DestroyChildren(this GameObject gameObject)
        {
            // Collects the children first and then destroys them, so the loop does not iterate the
            // transform while removing from it; Unity destroys the objects at the end of the
            // frame.
            var children = new List<GameObject>();
            foreach (Transform child in gameObject.transform)
            {
                children.Add(child.gameObject);
            }

            foreach (var child in children)
            {
                GameObject.Destroy(child);
            }
        }
    }
}
