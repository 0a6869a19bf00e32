/*
 * Delegates for factories and method calls that take variadic arguments. Also list and dictionary
 * interfaces that expose the object they wrap.
 */
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
    internal delegate T Creator<T>();

    public delegate object D1();

    internal delegate TResult MethodCall<T, TResult>(T target, params object[] args);

    internal interface IWrappedCollection : IList
    {
        object UnderlyingCollection { get; }
    }

    internal interface IWrappedDictionary : IDictionary
    {
        object UnderlyingDictionary { get; }
    }

    internal interface IWrappedList : IList
    {
        object UnderlyingList { get; }
    }
}
