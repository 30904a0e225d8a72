// Stand-in for Unity's job system (Unity.Jobs, UnityEngine.Jobs), Unity.Collections' NativeArray and Unity.Burst's attribute: jobs run at once on the calling thread.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] m_Buffer;

        public NativeArray(int length, Allocator allocator)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }
            m_Buffer = new T[length];
        }

        public bool IsCreated { get { return m_Buffer != null; } }
        public int Length { get { return m_Buffer != null ? m_Buffer.Length : 0; } }

        private T[] Buffer
        {
            get
            {
                if (m_Buffer == null)
                {
                    throw new ObjectDisposedException("The NativeArray has been deallocated or was never created.");
                }
                return m_Buffer;
            }
        }

        public T this[int index]
        {
            get { return Buffer[index]; }
            set { Buffer[index] = value; }
        }

        public void Dispose()
        {
            if (m_Buffer == null)
            {
                throw new ObjectDisposedException("The NativeArray has been deallocated or was never created.");
            }
            m_Buffer = null;
        }
    }
}

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public class BurstCompileAttribute : Attribute
    {
    }
}

namespace Unity.Jobs
{
    public struct JobHandle
    {
        public bool IsCompleted { get { return true; } }

        public void Complete()
        {
        }
    }

    public interface IJob
    {
        void Execute();
    }

    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public static class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, JobHandle dependsOn = default) where T : struct, IJob
        {
            jobData.Execute();
            return new JobHandle();
        }
    }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++)
            {
                jobData.Execute(i);
            }
            return new JobHandle();
        }
    }
}

namespace UnityEngine.Jobs
{
    public struct TransformAccess
    {
        private readonly Transform m_Transform;

        internal TransformAccess(Transform transform)
        {
            m_Transform = transform;
        }

        public bool isValid { get { return m_Transform != null; } }
        public Vector3 position { get { return m_Transform.position; } set { m_Transform.position = value; } }
        public Quaternion rotation { get { return m_Transform.rotation; } set { m_Transform.rotation = value; } }
    }

    public struct TransformAccessArray : IDisposable
    {
        private List<Transform> m_Transforms;

        public TransformAccessArray(int capacity, int desiredJobCount = -1)
        {
            m_Transforms = new List<Transform>(Math.Max(0, capacity));
        }

        public bool isCreated { get { return m_Transforms != null; } }
        public int length { get { return m_Transforms.Count; } }

        public Transform this[int index]
        {
            get { return m_Transforms[index]; }
            set { m_Transforms[index] = value; }
        }

        public void Add(Transform transform)
        {
            m_Transforms.Add(transform);
        }

        public void Dispose()
        {
            m_Transforms = null;
        }
    }

    public interface IJobParallelForTransform
    {
        void Execute(int index, TransformAccess transform);
    }

    public static class IJobParallelForTransformExtensions
    {
        public static Unity.Jobs.JobHandle Schedule<T>(this T jobData, TransformAccessArray transforms, Unity.Jobs.JobHandle dependsOn = default) where T : struct, IJobParallelForTransform
        {
            for (int i = 0; i < transforms.length; i++)
            {
                jobData.Execute(i, new TransformAccess(transforms[i]));
            }
            return new Unity.Jobs.JobHandle();
        }
    }
}
