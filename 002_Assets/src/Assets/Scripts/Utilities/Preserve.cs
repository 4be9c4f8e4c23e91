/*
 * Declares an empty marker attribute named Preserve that carries no data.
 */
using System;

namespace Assets.Scripts.Utilities {
    public class Preserve : Attribute {
        
    }
}
