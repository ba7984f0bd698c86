/*
 * Keeps one process-wide container and a cache of objects, one per type, each built from a logger.
 * Instance() creates the container once under a double-checked lock. getSingleton<T> looks up the
 * static map by the type's full name. On a miss it takes the same lock, checks again and builds T
 * with the logger as the only constructor argument. Only the first call for a type uses its
 * logger; later calls return the cached object whatever logger they pass.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Internal;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Cyleno.Backup.PublicStoragePlugin.Galvorio;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Factory
{
    public class SingletonContainer
    {
        private static readonly object lockObj = new object();

        /// <summary>
        /// The field is volatile so that a thread reading _instance outside the lock sees a fully
        /// published reference.
        /// </summary>
        private static volatile SingletonContainer _instance = null;

        /// <summary>
        /// Keys are Type.FullName strings, so each distinct type gets at most one entry.
        /// </summary>
        private static readonly ConcurrentDictionary<String,object> SingletonMap = new ConcurrentDictionary<string, object>();

        #region static members

        /// <summary>
        /// 多线程下安全的实现单例
        /// </summary>
        /// <returns></returns>
        public static SingletonContainer Instance()
        {
            if (_instance == null)
            {
                lock (lockObj)
                {
                    if (_instance == null)
                    {
                        _instance = new SingletonContainer();
                    }
                }
            }
            return _instance;
        }

        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        private SingletonContainer() { }

        /// <summary>
        /// 按类型获取单例，首次获取时以日志对象构造
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="logger"></param>
        /// <returns></returns>
        public T getSingleton<T>( IStoragePluginLogger logger ) where T : new()
        {
            // 懒加载，先判断后上锁，多线程下安全的单例
            if (!SingletonMap.ContainsKey(typeof(T).FullName))
            {
                lock (lockObj)
                {
                    // 二次判断
                    if (!SingletonMap.ContainsKey(typeof(T).FullName))
                    {
                        // T must have a public constructor that takes one argument the logger can
                        // be passed to. The new() constraint does not ensure this, and without
                        // such a constructor CreateInstance throws.
                        T singleton = (T)Activator.CreateInstance(typeof(T), new object[]{ logger });
                        SingletonMap[typeof(T).FullName] = singleton;
                        return singleton;
                    }
                    else
                    {
                        // Another thread stored the entry between the outer check and taking the
                        // lock, so the stored object is returned instead of building a second one.
                        return (T)SingletonMap[typeof(T).FullName];
                    }
                }
            }
            else
            {
                return (T)SingletonMap[typeof(T).FullName];
            }
        }
    }
}
