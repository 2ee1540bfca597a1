/*
 * A lazily fetched byte array, Ready once any array, even empty, is assigned.
 */
using UnityEngine;

class FbxResource : ArbitaryResource<byte[]> 
{
    public override bool Ready => _value != null;
}
