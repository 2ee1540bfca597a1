/*
 * Feature identifiers, from UNDEFINED, which is 0 and the default value, through studio,
 * forwarding, export and ML account features.
 */
using SQLite4Unity3d;
using UnityEngine;

namespace NorreNix {
/// <summary>
/// No member sets a value, so each number is its position; ML_GET_ACCOUNT_BALANCE is 31 and
/// ML_BILLING is 39. Inserting or reordering members shifts every later number, which changes the
/// meaning of any stored or compared integers.
/// </summary>
public enum FeatureType {
    UNDEFINED,
    //studio
    CUSTOM_CHARACTERS,
    IMPORT_FORMATS,
    //ip forwarding
    IP_FORWARDING_INTERNAL,
    IP_FORWARDING_EXTERNAL,
    PROP_EDITING,
    RECORD_VIDEO_REF,
    STREAMING_RECORDING_FROM,
    BODY_PROFILES,
    VIVE_TRACKERS,
    FBX_EXPORT,
    BVH_EXPORT,
    CSV_EXPORT,
    C3D_EXPORT,
    COMMAND_API,
    //face studio
    FACE_TRACKING_INPUTS,
    EXPORT_FPS,
    EXPORT_CSV_ANGULAR_VELOCITY,
    EXPORT_CSV_VELOCITY,
    EXPORT_CSV_ANGULAR_ACCELERATION,
    EXPORT_CSV_ACCELERATION,
    UNITY_FORWARD,
    UNREAL_FORWARD,
    MOTIONBUILDER_FORWARD,
    ICLONE_FORWARD,
    ISADORA_FORWARD,
    SIEMENSJACK_FORWARD,
    CUSTOM_FORWARD,
    MAYA_FORWARD,
    BLENDER_FORWARD,
    ALLOWED_FORWARD_APPLICATIONS_NUMBER,
    
    ML_GET_ACCOUNT_BALANCE,
    ML_LIST_ENTITLEMENTS,
    ML_LIST_ORDERS,
    ML_LIST_TOP_UPS,
    ML_TOP_UP,
    ML_CHECKOUT,
    
    ML_DOWNLOAD_FBX,
    ML_MANAGE_TEAM,
    ML_BILLING
}
}
