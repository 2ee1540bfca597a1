/// <summary>
/// Converts between currency codes, the CurrencyType enum and display strings. A price string joins
/// a symbol to the amount, either as a whole number or with two decimals, so USD and 12.4 give
/// "$12" or "$12.40". Parsing a code ignores case, and an unknown code logs an error and falls back
/// to USD. None has no symbol or code, so it yields empty strings.
/// </summary>
class Currency
{
    internal enum CurrencyType
    {
        None, 
        USD, 
        EUR,
    }
    public static string GetPriceString(CurrencyType type, float price)
    {
        return GetCurrencySymbol(type) + price.ToString("0"); 
    }
    
    public static string GetPriceDecimalString(CurrencyType type, float price)
    {
        return GetCurrencySymbol(type) + price.ToString("0.00"); 
    }

    public static string GetCurrencySymbol(CurrencyType type)
    {
        switch (type)
        {
            case CurrencyType.USD: return "$";
            case CurrencyType.EUR: return "€";
        }
        return "";
    }

    public static CurrencyType GetCurrencyType(string currencyCode)
    {
        CurrencyType result = CurrencyType.USD;
        switch (currencyCode.ToLower())
        {
            case "usd":
                result = CurrencyType.USD;
                break;
            case "eur":
                result = CurrencyType.EUR; 
                break;
            default:
                MLDebug.LogError("Unknown currency code error, fallingback to USD");
                result = CurrencyType.USD;
                break; 
        }

        return result; 
    }

    public static string GetCurrencyCode(CurrencyType type)
    {
        switch (type)
        {
            case CurrencyType.USD: return "USD"; 
            case CurrencyType.EUR: return "EUR"; 
        }
        return "";
    }
}
