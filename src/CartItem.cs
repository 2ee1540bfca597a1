/*
 * Represents a purchasable clip in a cart, built from an API JSON object or from explicit values,
 * with equality and hashing based on its id alone; Unity serializes the private fields.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Jalvorix.Smartsuit;

[Serializable]
public class CartItem : IValuable, IEquatable<CartItem>
{
    [SerializeField]
    private string _id;
    [SerializeField]
    private string _title;
    [SerializeField]
    private float _price;
    [SerializeField]
    private string _publisher;

    public string ID => _id;
    public string Title => _title;
    public float Price => _price;
    public string Publisher => _publisher;
    /// <summary>
    /// Always two decimals after a dollar sign, e.g. 4.5 becomes "$4.50".
    /// </summary>
    public string PriceText => "$" + $"{Price:0.00}";

    public CartItem(JObject json)
    {
        FromJSon(json);
    }

    public CartItem(string id, float price, string title, string organization)
    {
        _id = id;
        _price = price;
        _title = title;
        _publisher = organization;
    }

    public void FromJSon(JObject json)
    {
        _id = json["id"]?.ToObject<string>();
        _title = json["title"]?.ToObject<string>();
        // price_category must be present, and a missing price_usd inside it gives 0. A missing
        // organization or organization id gives an empty publisher.
        _price = json["price_category"]["price_usd"]?.ToObject<float>() ?? 0;
        _publisher = json["organization"]?["id"]?.ToObject<string>() ?? "";
    }

    public string AsValue()
    {
        return _id;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as CartItem);
    }

    public override int GetHashCode()
    {
        return _id.GetHashCode();
    }

    /// <summary>
    /// Items with the same id are equal even when price or title differ, so collections using
    /// equality treat them as one item.
    /// </summary>
    public bool Equals(CartItem other)
    {
        return other != null && string.Equals(_id, other._id);
    }

}
