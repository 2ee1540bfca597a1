/*
 * Adds an empty Unity component that has no fields, methods or callbacks.
 */
using UnityEngine;

public class BrainTest : MonoBehaviour
{
}
