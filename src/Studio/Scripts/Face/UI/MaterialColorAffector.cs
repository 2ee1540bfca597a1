/*
 * Tints a renderer's material slots and sets their alpha. Each setter stores its value and calls
 * ApplyColor at once. ApplyColor writes either through per-slot MaterialPropertyBlocks or through
 * the renderer's material instances, chosen by _useMaterialPropertyBlock. Slots get _color when
 * _allMaterialsToColor is set or their index is in materialsToColor; other slots keep their
 * colour. Every slot's alpha becomes the smaller of _transparency and _maxTransparency.
 */
using System;
using System.Collections.Generic;
using Studio.Scripts.Definitions.Attributes;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.Face.UI
{
    public class MaterialColorAffector : MonoBehaviour
    {
        [SerializeField] private bool _allMaterialsToColor = true;
        [SerializeField] private float _transparency = 1;
        [SerializeField] private bool _useMaterialPropertyBlock = true;
        [SerializeField] private float _maxTransparency = 1;

        [Tooltip("Leave empty for mat.color = ...")] [SerializeField]
        private string _colorAttribute = "";

        [SerializeField] private Renderer _renderer;
        [SerializeField] private List<int> materialsToColor;

        [SerializeField] private Color _defaultColor;
        [SerializeField, ReadOnly] private Color _color;
        [SerializeField] private bool _debug = false;

        public void Start()
        {
            // _color starts from _defaultColor, so an ApplyColor call made before Start uses the
            // serialized _color.
            _color = _defaultColor;
        }

        public void SetMaxTransparency(float maxTransparency)
        {
            _maxTransparency = maxTransparency;
            ApplyColor();
        }

        public void SetTransparency(float transparency)
        {
            _transparency = transparency;
            ApplyColor();
        }

        /// <summary>
        /// Copies only red, green and blue, because ApplyColor sets alpha from the transparency
        /// values anyway.
        /// </summary>
        public void SetColor(Color color)
        {
            (_color.r, _color.g, _color.b) = (color.r, color.g, color.b);
            ApplyColor();
        }

        public void ApplyColor()
        {
            Performance.Measure("MaterialColorAffector", () =>
            {
                // Without an assigned renderer, it falls back to the Renderer on this GameObject.
                if (!_renderer)
                {
                    _renderer = GetComponent<Renderer>();
                }

                if (_useMaterialPropertyBlock)
                {
                    // The property defaults to "_Color" when _colorAttribute is empty.
                    var propertyID =
                        Shader.PropertyToID(string.IsNullOrEmpty(_colorAttribute) ? "_Color" : _colorAttribute);
                    for (int i = 0; i < _renderer.sharedMaterials.Length; i++)
                    {
                        // Each slot's current block is read first, so other properties already set
                        // on it are kept.
                        var block = new MaterialPropertyBlock();
                        _renderer.GetPropertyBlock(block, i);
                        Color col;
                        if (_allMaterialsToColor || materialsToColor.Contains(i))
                        {
                            col = _color;
                        }
                        else
                        {
                            // Uncoloured slots keep their block colour.
                            col = block.GetColor(propertyID);
                            // A clear block colour falls back to the shared material's colour for
                            // that property.
                            if (col == Color.clear)
                            {
                                col = _renderer.sharedMaterials[i].GetColor(propertyID);
                            }
                        }

                        // For example, _transparency 0.8 with _maxTransparency 0.5 gives an alpha
                        // of 0.5.
                        col.a = Mathf.Min(_transparency, _maxTransparency);
                        block.SetColor(propertyID, col);
                        _renderer.SetPropertyBlock(block, i);
                    }
                }
                else
                {
                    // Renderer.materials returns per-renderer material instances, which are edited
                    // here and then assigned back.
                    var materials = _renderer.materials;
                    for (var i = 0; i < materials.Length; i++)
                    {
                        var mat = materials[i];
                        Color col;
                        if (_allMaterialsToColor || materialsToColor.Contains(i))
                        {
                            col = _color;
                        }
                        else
                        {
                            // Uncoloured slots keep mat.color, the main colour, even when
                            // _colorAttribute names another property.
                            col = mat.color;
                        }

                        col.a = Mathf.Min(_transparency, _maxTransparency);
                        if (_debug)
                        {
                            Debug.Log("Updating color: " + col.a);
                        }

                        if (string.IsNullOrEmpty(_colorAttribute))
                        {
                            mat.color = col;
                        }
                        else
                        {
                            mat.SetColor(_colorAttribute, col);
                        }
                    }

                    _renderer.materials = materials;
                }
            });
        }
    }
}
