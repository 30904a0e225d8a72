/*
 * Packs four camera locks into one serializable int: bit 1 move, 2 angle, 4 rotation, 8 zoom, in
 * the order of Names. Lock sets all four bits, PartialLock adds bits and the Is…Locked checks each
 * test one bit, while the implicit conversions store or pass the mask as a plain int.
 */
using System;
using UnityEngine;

namespace TerraScape.Map
{
    [Serializable]
    public struct CameraLockMask
    {
        [SerializeField] private int mask;
        
        public int Value
        {
            get => mask; 
            set 
            {
                mask = value;
            }
        }
        
        public static string[] Names = 
            new[] { "Move", "Angle", "Rotation", "Zoom" };
        
        public static implicit operator int(CameraLockMask cameraLockMask)
        {
            return cameraLockMask.mask;
        }
        public static implicit operator CameraLockMask(int intVal)
        {
            var cameraMask = new CameraLockMask();
            cameraMask.mask = intVal;
            return cameraMask;
        }

        public void Lock()
        {
            mask = 1 + 2 + 4 + 8;
        }

        /// <summary>
        /// Only ORs bits in, so false never clears an existing lock; e.g. mask 1 with
        /// PartialLock(false, false, false, true) gives 9.
        /// </summary>
        public void PartialLock(bool move, bool angle, bool rotation, bool zoom)
        {
            if (move)
                mask |= 1;
            if (angle)
                mask |= 2;
            if (rotation)
                mask |= 4;
            if (zoom)
                mask |= 8;
        }

        public bool IsFullyLocked()
        {
            // Ignores bits above 8, so a mask of 31 also counts as fully locked.
            return (mask & 15) == 15;
        }
        
        public bool IsMoveLocked()
        {
            return (mask & 1) == 1;
        }

        public bool IsAngleLocked()
        {
            return (mask & 2) == 2;
        }

        public bool IsRotationLocked()
        {
            return (mask & 4) == 4;
        }

        public bool IsZoomLocked()
        {
            return (mask & 8) == 8;
        }

        public bool HasAnyLock()
        {
            if (IsMoveLocked() || IsAngleLocked() || IsRotationLocked() || IsZoomLocked())
                return true;

            return false;
        }
    }
}
