/*
 * Exposes one process-wide Unity container through static helpers that register and resolve types.
 * A Singleton creates the container lazily on first access. Clear disposes the current container,
 * and the next access builds a new empty one, so all earlier registrations are lost.
 */
using System.Collections.Generic;
using Unity;
using Unity.Lifetime;

namespace VALVOLIX.Common.UnityUtils
{
  /// <summary>
  /// Глобальный контейнер служб.
  /// Получить доступ к контейнеру можно через ServiceContainer.Container.
  /// </summary>
  public static class ServiceContainer
  {
    private static readonly Singleton<IUnityContainer> container = new Singleton<IUnityContainer>(() => new UnityContainer());

    public static IUnityContainer Container { get { return container.Value; } }

    public static T BuildUp<T>(T existing)
    {
      return Container.BuildUp(existing);
    }

    public static void Clear()
    {
      container.Clear();
    }

    public static void RegisterSingletonService<TFrom, TTo>() where TTo : TFrom
    {
      // ContainerControlledLifetimeManager makes the container return the same instance on every
      // resolve.
      Container.RegisterType<TFrom, TTo>(new ContainerControlledLifetimeManager());
    }

    public static void RegisterSingletonService<T>()
    {
      Container.RegisterType<T>(new ContainerControlledLifetimeManager());
    }

    public static T Resolve<T>()
    {
      return Container.Resolve<T>();
    }

    public static T Resolve<T>(string name)
    {
      return Container.Resolve<T>(name);
    }

    public static IEnumerable<T> ResolveAll<T>()
    {
      return Container.ResolveAll<T>();
    }
  }
}
