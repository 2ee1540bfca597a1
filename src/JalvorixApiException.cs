/*
 * Represents a failed API call as an exception carrying an ErrorCode and a readable message. A
 * caller builds it either from a known ErrorCode, optionally with its own message, or from the
 * server's response code string. ErrorCodeFromResponseCode maps that string to an ErrorCode, and
 * MessageFromErrorCode turns the code into text. Both constructors also put the code and message
 * into the exception's Data dictionary, and ShouldShowAlert then tells the caller whether the
 * error is one to show to the user.
 */
using System;

internal class JalvorixApiException : Exception
{
    /// <summary>
    /// Numbered from 1; the server's dotted response codes are mapped onto these members by
    /// ErrorCodeFromResponseCode, not by their numeric values.
    /// </summary>
    internal enum ErrorCode
    {
        InternalServerError = 1,
        UnknownError = 2,
        AuthHeaderMalformed = 3,
        InvalidAccessToken = 4,
        ExpiredAccessToken = 5,
        InsufficientSubscription = 6,
        UserAlreadyExists = 7,
        UserDoesNotExist = 8,
        MissingPremiumSubscription = 9,
        MissingItemEntitlement = 10,
        SignedUrlError = 11,
        PremiumOwnerNotAllowed = 12,
        MissingAnySubscription = 13,
        InvalidItemId = 14,
        ItemHasPrice = 15,
        UserNotOwner = 16,
        AllItemsAlreadyPurchased = 17,
        RequestTimeout = 18,
    }

    private ErrorCode errorCode;
    public ErrorCode ErrorType => errorCode;
    private string message;
    /// <summary>
    /// Overrides Exception.Message so the text chosen in the constructor is what handlers and logs
    /// read.
    /// </summary>
    public override string Message => message;

    public JalvorixApiException(ErrorCode errorCode, string message=null)
    {
        this.errorCode = errorCode;
        // A null message falls back to the fixed text for the code, e.g. ExpiredAccessToken gives
        // "Expired Access Token".
        this.message = message ?? MessageFromErrorCode(errorCode);
        this.Data.Add("errorCode", errorCode);
        this.Data.Add("message", message);
    }

    /// <summary>
    /// Used when the server returns a response code; any code not listed in
    /// ErrorCodeFromResponseCode becomes UnknownError with the message "Unknown Error".
    /// </summary>
    public JalvorixApiException(string responseCode)
    {
        errorCode = ErrorCodeFromResponseCode(responseCode);
        this.message = MessageFromErrorCode(errorCode);
        this.Data.Add("errorCode", errorCode);
        this.Data.Add("message", message);
    }

    /// <summary>
    /// Every enum member has a case here; the return after the switch covers integers cast to
    /// ErrorCode outside the declared set.
    /// </summary>
    private static string MessageFromErrorCode(ErrorCode errorCode)
    {
        switch (errorCode)
        {
            case ErrorCode.AllItemsAlreadyPurchased:
                return "All Items Already Purchased";
            case ErrorCode.AuthHeaderMalformed:
                return "Authorization Header Malformed";
            case ErrorCode.ExpiredAccessToken:
                return "Expired Access Token";
            case ErrorCode.InsufficientSubscription:
                return "Insufficient Subscription";
            case ErrorCode.InternalServerError:
                return "Internal Server Error";
            case ErrorCode.InvalidAccessToken:
                return "Invalid Access Token";
            case ErrorCode.InvalidItemId:
                return "Invalid Item ID";
            case ErrorCode.ItemHasPrice:
                return "Item has a price";
            case ErrorCode.MissingAnySubscription:
                return "Missing Any Subscription";
            case ErrorCode.MissingItemEntitlement:
                return "Missing Item Entitlement";
            case ErrorCode.MissingPremiumSubscription:
                return "Missing Premium Subscription";
            case ErrorCode.PremiumOwnerNotAllowed:
                return "Premium Owner Not Allowed";
            case ErrorCode.SignedUrlError:
                return "Error Retrieving Signed URL";
            case ErrorCode.UnknownError:
                return "Unknown Error";
            case ErrorCode.UserAlreadyExists:
                return "User Already Exists";
            case ErrorCode.UserDoesNotExist:
                return "User Does Not Exist";
            case ErrorCode.UserNotOwner:
                return "User Not Owner in Organization";
            case ErrorCode.RequestTimeout:
                return "Request timed out";
        }

        return "Unknown Error";
    }

    /// <summary>
    /// Maps the server's response code strings to ErrorCode, and two strings can share one code:
    /// "100.003" and "200.002" both give InvalidAccessToken, while "100.006" and "200.001" both
    /// give UnknownError. Null, and any string not listed, also give UnknownError. The "Request
    /// timeout" entry is a plain text match rather than a dotted code. InternalServerError and
    /// AuthHeaderMalformed are never produced by this mapping.
    /// </summary>
    public static ErrorCode ErrorCodeFromResponseCode(string responseCode)
    {
        if(responseCode!=null)
        {
            switch (responseCode)
            {
                case "100.002":
                    return ErrorCode.UserAlreadyExists;
                case "100.003":
                case "200.002":
                    return ErrorCode.InvalidAccessToken;
                case "100.004":
                    return ErrorCode.ExpiredAccessToken;
                case "100.005":
                    return ErrorCode.InsufficientSubscription;
                case "100.006":
                case "200.001":
                    return ErrorCode.UnknownError;
                case "200.003":
                    return ErrorCode.MissingItemEntitlement;
                case "200.004":
                    return ErrorCode.MissingAnySubscription;
                case "200.005":
                    return ErrorCode.MissingPremiumSubscription;
                case "200.006":
                    return ErrorCode.SignedUrlError;
                case "200.007":
                    return ErrorCode.PremiumOwnerNotAllowed;
                case "200.008":
                    return ErrorCode.UserNotOwner;
                case "200.009":
                    return ErrorCode.InvalidItemId;
                case "200.010":
                    return ErrorCode.ItemHasPrice;
                case "200.011":
                    return ErrorCode.AllItemsAlreadyPurchased;
                case "Request timeout":
                    return ErrorCode.RequestTimeout;
                default:
                    return ErrorCode.UnknownError;
            }
        }

        return ErrorCode.UnknownError;
    }

    /// <summary>
    /// Returns true for eight codes tied to ownership, item IDs, prices, subscriptions and
    /// entitlements; every other code, including token, server, timeout and unknown errors, returns
    /// false.
    /// </summary>
    public bool ShouldShowAlert()
    {
        if(errorCode == ErrorCode.UserNotOwner)
        {
            return true;
        }

        if (errorCode == ErrorCode.InvalidItemId)
        {
            return true;
        }

        if (errorCode == ErrorCode.ItemHasPrice)
        {
            return true;
        }

        if (errorCode == ErrorCode.MissingPremiumSubscription)
        {
            return true;
        }

        if (errorCode == ErrorCode.MissingItemEntitlement)
        {
            return true;
        }

        if (errorCode == ErrorCode.MissingAnySubscription)
        {
            return true;
        }

        if (errorCode == ErrorCode.AllItemsAlreadyPurchased)
        {
            return true;
        }

        if (errorCode == ErrorCode.PremiumOwnerNotAllowed)
        {
            return true;
        }

        return false;
    }

    public override string ToString()
    {
        // Appends the code name and message on a new line after the standard exception text and
        // stack trace.
        return base.ToString() + string.Format("\nError Code: {0}, Message: {1}", errorCode, message);
    }

    
}
