/*
 * Declares ReadOnlyAttribute, a PropertyAttribute with no members of its own.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute {
}
