/*
 * Maps a type to a factory delegate. Register stores a factory under typeof(T) and replaces any
 * earlier one for that type. Resolve looks the type up and throws for an unregistered type. A
 * found factory runs on every Resolve call, so whether callers share an object depends on the
 * factory.
 */
using System;
using System.Collections.Generic;

namespace App.Events {
  internal class ServiceLocator : IServiceLocator {
    private Dictionary<Type, Factory<Object>> factories = new Dictionary<Type, Factory<Object>>();

    #region IServiceLocator Members

    public void Register<T>(Factory<T> factory) {
      Type type = typeof(T);

      // The typed factory is wrapped as Factory<Object> so factories for different T fit in one
      // dictionary. Resolve casts the result back.
      Factory<Object> wrapper = () => factory();

      if (factories.ContainsKey(type)) {
        factories[type] = wrapper;
      }
      else {
        factories.Add(type, wrapper);
      }
    }

    /// <summary>
    /// 根据一个类型信息解析对应的实例。
    /// </summary>
    /// <typeparam name="T">实例的委托类型。</typeparam>
    /// <returns>解析的实例信息。</returns>
    /// <exception cref="System.Exception">如果没有发现对应类型的解析器，表明没有注册对应的类型。</exception>
    public T Resolve<T>() {
      Factory<Object> factory;

      if (!factories.TryGetValue(typeof(T), out factory)) {
        throw new Exception(string.Format("The type '{0}' could not be resolved", typeof(T)));
      }

      return (T)factory();
    }

    #endregion
  }
}
