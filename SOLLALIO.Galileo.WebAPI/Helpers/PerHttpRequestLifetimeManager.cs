using System;
using Unity.Lifetime;

namespace SOLLALIO.Galileo.WebAPI.Helpers
{
    /// <summary>
        /// Class to support per-request lifetime management for Unity.
        /// </summary>
        public class PerHttpRequestLifetimeManager : LifetimeManager, ITypeLifetimeManager
        {
            /// <summary>
            /// Key identifier for the per-request lifetime manager.
            /// </summary>
            private readonly Guid _key = Guid.NewGuid();

            /// <summary>
            /// Retrieves the value per-request from the current http context.
            /// </summary>
            /// <returns>Key value pair.</returns>
            public override object GetValue(ILifetimeContainer container = null)
            {
                return (System.Web.HttpContext.Current.Items[_key] ?? NoValue);
            }

            /// <summary>
            /// Removes the lifetime management value per-request.
            /// </summary>
            public override void RemoveValue(ILifetimeContainer container = null)
            {
                System.Web.HttpContext.Current.Items.Remove(_key);
            }

            /// <summary>
            /// Sets the lifetime managed value per-request.
            /// </summary>
            /// <param name="newValue">New value to set per-request;</param>
            public override void SetValue(object newValue, ILifetimeContainer container = null)
            {
                System.Web.HttpContext.Current.Items[_key] = newValue;
            }

            protected override LifetimeManager OnCreateLifetimeManager() => new PerHttpRequestLifetimeManager();
        }
}
