/*
 * Debug check for buffers used with non-allocating queries; calls compile away unless DJ_DEBUG is
 * defined.
 */
using System.Diagnostics;
using UnityEngine;
namespace Assets.Scripts.Utilities {
    public static class AllocationChecker {
        [Conditional("DJ_DEBUG")]
        public static void NonAllocCheck<T>(ref T[] @param, int numHits) {
            // A full buffer may mean some results were dropped, so the check logs an error and
            // doubles the array through ref; for example, 8 hits in 8 slots grows it to 16.
            if (numHits == param.Length) {
                UnityEngine.Debug.LogError("NonAlloc returned " + numHits + " hits and NON_ALLOC_SIZE is " + param.Length +
                               ". Consider increasing it to avoid resizing.");
                System.Array.Resize(ref param, param.Length * 2);
            }
        }
    }
}
