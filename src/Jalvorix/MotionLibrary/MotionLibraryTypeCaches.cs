/*
 * Keeps per-type caches of values built on demand by a factory and keyed by string. Each cache
 * adds itself to the static TypeCacheCollection list when constructed and removes itself only on
 * Dispose. Reading through the two-argument indexer creates a missing entry; if a stored entry
 * fails IsValid, every registered cache is cleared through SoftDispose before that entry is
 * rebuilt. The texture cache builds solid or vertically graded Texture2D objects from a colour
 * string or a Color, keyed by the colour text, size and gradient flag, and treats a null or
 * destroyed texture as invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalvorix.MotionLibrary.Extensions;

namespace Jalvorix.MotionLibrary
{
    internal class TypeCacheCollection
    {
        /// <summary>
        /// Registry that is walked whenever any cache finds an invalid entry.
        /// </summary>
        public static List<ITypeCache> typeCaches = new List<ITypeCache>();
    }

    internal class MotionLibraryTypeCache<T> : ITypeCache, IDisposable
    {
        public bool Disposed { get; private set; }

        private Dictionary<string, T> cache = new Dictionary<string, T>();
        private List<ICacheable> priority = new List<ICacheable>();

        public MotionLibraryTypeCache()
        {
            TypeCacheCollection.typeCaches.Add(this);
        }

        protected T[] Values
        {
            get { return cache.Values.ToArray(); }
        }

        /// <summary>
        /// The factory runs only when a key is missing or its stored value fails IsValid.
        /// </summary>
        internal delegate T DefaultObjectDelegate();

        public virtual T this[string key, DefaultObjectDelegate defaultValue]
        {
            get
            {
                if (!cache.ContainsKey(key))
                {
                    this[key] = defaultValue();
                }

                var value = cache[key];
                if (!IsValid(value))
                {
                    // An invalid entry in one cache clears the entries of every registered cache,
                    // this one included, so the other caches rebuild their values on their next
                    // reads.
                    foreach (var typeCache in TypeCacheCollection.typeCaches)
                    {
                        typeCache.SoftDispose();
                    }

                    // The entry is rebuilt after the clear, so at this moment it is the only entry
                    // left in this cache.
                    this[key] = defaultValue();
                    return cache[key];
                }
                
                return value;
            }
        }

        /// <summary>
        /// The base check accepts every value, so a stored entry is never rebuilt. The Color, Rect
        /// and GUIStyle caches keep this behaviour.
        /// </summary>
        protected virtual bool IsValid(T value)
        {
            return true;
        }
        
        protected bool HasKey(string key)
        {
            return cache.ContainsKey(key);
        }

        protected T this[string key]
        {
            set
            {
                if (cache.ContainsKey(key))
                {
                    cache[key] = value;
                }
                else
                {
                    cache.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Clears the entries but keeps the cache registered with Disposed still false, unlike
        /// Dispose.
        /// </summary>
        public void SoftDispose()
        {
            OnDispose();
            cache.Clear();
        }
        
        public void Dispose()
        {
            Disposed = true;
            TypeCacheCollection.typeCaches.Remove(this);
            OnDispose();
            cache.Clear();
        }

        protected virtual void OnDispose()
        {
            
        }
    }

    [Injectable(Injectable.Type.SINGLE_INSTANCE, true, 0)]
    internal class ColorTypeCache : MotionLibraryTypeCache<Color>
    {

    }

    [Injectable(Injectable.Type.SINGLE_INSTANCE, true, 0)]
    internal class RectTypeCache : MotionLibraryTypeCache<Rect>
    {

    }

    [Injectable(Injectable.Type.SINGLE_INSTANCE, true, 0)]
    internal class GUIStyleTypeCache : MotionLibraryTypeCache<GUIStyle>
    {

    }

    [Injectable(Injectable.Type.SINGLE_INSTANCE, true, 0)]
    internal class Texture2DTypeCache : MotionLibraryTypeCache<Texture2D>
    {
        public Texture2D this[string colorString]
        {
            get
            {
                // The key is the colour string itself, and the factory makes a 1×1 texture of that
                // colour.
                return this[colorString, () => colorString.ToColor().ToTexture(1, 1)];
            }
            set
            {
                base[colorString] = value;
            }
        }

        public Texture2D this[string colorString, int width, int height, bool gradient = false]
        {
            get
            {
                // For example, a colour string s with 4, 8 and true gives the key s + " - 4 - 8 -
                // True", because a bool is concatenated as True or False.
                var result = this[colorString + " - " + width + " - " + height + " - " + gradient, delegate()
                {
                    if (gradient)
                    {
                        var color = colorString.ToColor();
                        var texture = new Texture2D(width, height);
                        var pixels = new Color32[width * height];
                        for (var y = 0; y < height; y++)
                        {
                            for (var x = 0; x < width; x++)
                            {
                                // Row y gets the colour times (y+1)/height on every channel, alpha
                                // included. With a height of 4 the rows get 0.25, 0.5, 0.75 and 1;
                                // since Unity textures start at the bottom row, the full colour
                                // sits at the top.
                                pixels[y * width + x] = color * ((y + 1) * 1f / height);
                            }
                        }
                        texture.SetPixels32(pixels);
                        texture.Apply();
                        return texture;
                    }
                    else
                    {
                        return colorString.ToColor().ToTexture(width, height);
                    }
                }];
                if (result == null)
                {
                    MLDebug.Log("Somehow result is null.. no");
                }
                
                return result;
            }
            set
            {
                base[colorString + " - " + width + " - " + height + " - " + gradient] = value;
            }
        }

        protected override bool IsValid(Texture2D value)
        {
            // Unity's overloaded equality also reports a destroyed texture as null, so a texture
            // destroyed elsewhere sends the read down the rebuild path.
            return value != null;
        }

        public Texture2D this[Color color]
        {
            get
            {
                // The key is the printed text of the Color, so two colours that print the same
                // share one entry.
                return this[color.ToString(), () => color.ToTexture(1, 1)];
            }
            set
            {
                base[color.ToString()] = value;
            }
        }

        public Texture2D this[Color color, int width, int height, bool gradient = false]
        {
            get
            {
                // Same key layout and gradient rule as the colour-string overload, with the
                // Color's printed text in place of the string.
                return this[color.ToString() + " - " + width + " - " + height + " - " + gradient, delegate()
                {
                    if (gradient)
                    {
                        var result = new Texture2D(width, height);
                        var pixels = new Color32[width * height];
                        for (var y = 0; y < height; y++)
                        {
                            for (var x = 0; x < width; x++)
                            {
                                pixels[y * width + x] = color * ((y + 1) * 1f / height);
                            }
                        }
                        result.SetPixels32(pixels);
                        result.Apply();
                        return result;
                    }
                    else
                    {
                        return color.ToTexture(width, height);
                    }
                }];
            }
            set
            {
                base[color.ToString() + " - " + width + " - " + height + " - " + gradient] = value;
            }
        }

        protected override void OnDispose()
        {
            
        }
    }
}
