// Stand-in for Unity's job system (Unity.Jobs, UnityEngine.Jobs), Unity.Collections' NativeArray and Unity.Burst's attribute: jobs run at once on the calling thread.
using System;
using System.Collections;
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

    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1
    }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        private T[] m_Buffer;

        public NativeArray(int length, Allocator allocator)
            : this(length, allocator, NativeArrayOptions.ClearMemory)
        {
        }

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }
            m_Buffer = new T[length];
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            m_Buffer = (T[])array.Clone();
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

        public void CopyFrom(T[] array) { Array.Copy(array, Buffer, Length); }
        public void CopyTo(T[] array) { Array.Copy(Buffer, array, Length); }
        public T[] ToArray() { return (T[])Buffer.Clone(); }

        public void Dispose()
        {
            if (m_Buffer == null)
            {
                throw new ObjectDisposedException("The NativeArray has been deallocated or was never created.");
            }
            m_Buffer = null;
        }

        public IEnumerator<T> GetEnumerator() { return ((IEnumerable<T>)Buffer).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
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

        public static void Run<T>(this T jobData) where T : struct, IJob
        {
            jobData.Execute();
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

        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++)
            {
                jobData.Execute(i);
            }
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
        public Vector3 localPosition { get { return m_Transform.localPosition; } set { m_Transform.localPosition = value; } }
        public Quaternion localRotation { get { return m_Transform.localRotation; } set { m_Transform.localRotation = value; } }
        public Vector3 localScale { get { return m_Transform.localScale; } set { m_Transform.localScale = value; } }
    }

    public struct TransformAccessArray : IDisposable
    {
        private List<Transform> m_Transforms;

        public TransformAccessArray(int capacity, int desiredJobCount = -1)
        {
            m_Transforms = new List<Transform>(Math.Max(0, capacity));
        }

        public TransformAccessArray(Transform[] transforms, int desiredJobCount = -1)
        {
            m_Transforms = new List<Transform>(transforms);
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

        public void RemoveAtSwapBack(int index)
        {
            int last = m_Transforms.Count - 1;
            m_Transforms[index] = m_Transforms[last];
            m_Transforms.RemoveAt(last);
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
