/*
 * Holds small model helpers. SemanticVersion formats major.minor.patch with an optional "-release"
 * suffix, and UserRole converts between role codes, the RoleType enum and display names.
 */
using System;

class SemanticVersion {
    public int major;
    public int minor;
    public int patch;
    public string release;

    public override string ToString(){
        // A null or empty release drops the suffix, so version 1.4.2 prints "1.4.2-beta" when
        // release is "beta" and "1.4.2" when there is none.
        if(!String.IsNullOrEmpty(release))
            return $"{major}.{minor}.{patch}-{release}";
        else
            return $"{major}.{minor}.{patch}";
    } 
}

class UserRole 
{
    internal enum RoleType
    {
        Owner,
        Manager,
        User,
        FreemiumUser,
    }
    public static RoleType GetRoleType(string roleCode)
    {
        // Matching ignores case, and any unknown code falls through to FreemiumUser.
        switch (roleCode.ToLower())
        {
            case "owner":
                return RoleType.Owner;
            case "manager":
                return RoleType.Manager;
            case "user":
                return RoleType.User;
            case "free":
                return RoleType.FreemiumUser;
        }

        return RoleType.FreemiumUser; 
    }

    public static string GetRoleTypeCode(RoleType role)
    {
        switch (role)
        {
            case RoleType.Owner:
                return "owner";
            case RoleType.Manager:
                return "manager";
            case RoleType.User:
                return "user";
            case RoleType.FreemiumUser:
                // "freemium" is not one of GetRoleType's cases, but it still parses back to
                // FreemiumUser through that fallback.
                return "freemium";
        }
        return "";
    }

    public static string GetRoleTypeString(RoleType role)
    {
        switch (role)
        {
            case RoleType.Owner:
                return "Owner";
            case RoleType.Manager:
                return "Manager";
            case RoleType.User:
                return "User";
            case RoleType.FreemiumUser:
                return "Freemium";
        }
        return "";
    }
}
