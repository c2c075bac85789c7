using System;

namespace VALVOLIX.Common.UnityUtils
{
  public sealed class Singleton<T> where T : class
  {
    private readonly Func<T> creator;

    /// <summary>
    /// Volatile so the unlocked read sees a fully published value.
    /// </summary>
    private volatile T value;

    public Singleton(Func<T> creator)
    {
      value = null;
      this.creator = creator;
    }

    public T Value
    {
      get
      {
        if (value != null)
        {
          return value;
        }

        // Double-checked: creator runs at most once per stored value. If it returns null, it runs
        // again on the next access.
        lock (creator)
        {
          if (value == null)
          {
            value = creator();
          }
        }

        return value;
      }
    }

    /// <summary>
    /// Уничтожает созданное значение (вызывает Dispose, если оно его поддерживает).
    /// При следующем обращении к Value значение будет создано заново.
    /// </summary>
    public void Clear()
    {
      if (value == null)
        return;
      lock (creator)
      {
        if (value == null)
          return;
        var disposable = value as IDisposable;
        if (disposable != null)
          disposable.Dispose();
        value = null;
      }
    }
  }
}
