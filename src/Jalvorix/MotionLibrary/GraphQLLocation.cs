/*
 * Holds the column and line of a GraphQL error position and compares by value, so instances with
 * the same pair are equal.
 */
using System;

namespace Jalvorix.MotionLibrary
{
    class GraphQLLocation : IEquatable<GraphQLLocation>
    {
        public uint Column { get; set; }
        public uint Line { get; set; }

        public override int GetHashCode()
        {
            // XOR of the two hashes, so swapped pairs such as (2,5) and (5,2) hash alike but still
            // compare unequal.
            return Column.GetHashCode() ^ Line.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is GraphQLLocation && this.Equals(obj as GraphQLLocation);
        }

        public bool Equals(GraphQLLocation other)
        {
            return (!ReferenceEquals(other, null)
                && object.Equals(this.Column, other.Column)
                && object.Equals(this.Line, other.Line));
        }

        /// <summary>
        /// object.Equals treats two nulls as equal and null as unequal to any instance, without
        /// calling Equals on null.
        /// </summary>
        public static bool operator ==(GraphQLLocation left, GraphQLLocation right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(GraphQLLocation left, GraphQLLocation right)
        {
            return !object.Equals(left, right);
        }
    }
}
