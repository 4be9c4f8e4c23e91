/*
 * Declares TagComponentAttribute, an empty marker attribute with no members.
 */
using System;

namespace RalneVia
{
    public class TagComponentAttribute : Attribute
    {
    }
}
