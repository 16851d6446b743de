// Stand-in for the WebActivatorEx package (PreApplicationStartMethodAttribute), written here
// because no package registry reachable from this project serves WebActivatorEx.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace WebActivatorEx
{
    /// <summary>
    /// Names a public static method (no parameters) that runs when the web application
    /// starts, before Application_Start. Run by <see cref="ActivationManager"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PreApplicationStartMethodAttribute : Attribute
    {
        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; }

        public string MethodName { get; }

        /// <summary>Invokes the named public static method.</summary>
        public void InvokeMethod()
        {
            var method = Type.GetMethod(MethodName, BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
            if (method == null)
                throw new InvalidOperationException(
                    $"WebActivatorEx: no public static method {MethodName}() on {Type.FullName}.");
            try
            {
                method.Invoke(null, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
