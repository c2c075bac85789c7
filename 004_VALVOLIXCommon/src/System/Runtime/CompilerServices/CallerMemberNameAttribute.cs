namespace System.Runtime.CompilerServices
{
  /// <summary>
  /// Позволяет получить имя метода который вызвал текущий метод.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
  public sealed class CallerMemberNameAttribute : Attribute
  {
  }
}
