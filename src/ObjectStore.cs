/*
 * Hands out integer handles for objects from a stack of free handles, numbered from 1, so 0 is
 * never issued. Init must run first.
 */
using UnityEngine;

internal static class ObjectStore
{
    static object[] objects;
    static int[] handles;
    static int nextHandleIndex = 0;

    public static void Init(int maxObjects)
    {
        objects = new object[maxObjects+1];
        handles = new int[maxObjects];

        for(int index = 0, descendingValue = maxObjects; index < maxObjects; index++, descendingValue--)
        {
            handles[index] = descendingValue;
        }

        // With maxObjects 3 the stack is [3,2,1] and the top is 1, so stores return 1, then 2,
        // then 3, and Remove pushes a handle back for reuse. A fourth live Store would read
        // handles[-1] and throw.
        nextHandleIndex = maxObjects - 1;
    }

    public static int Store(object obj)
    {
        lock(objects)
        {
            int handle = handles[nextHandleIndex];
            nextHandleIndex--;

            objects[handle] = obj;
            return handle;
        }
    }

    public static object Get(int handle)
    {
        return objects[handle];
    }

    public static void Remove(int handle)
    {
        lock(objects)
        {
            objects[handle] = null;

            nextHandleIndex++;
            handles[nextHandleIndex] = handle;
        }
    }
}
