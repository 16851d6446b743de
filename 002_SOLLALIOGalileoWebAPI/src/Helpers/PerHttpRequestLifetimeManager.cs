using System;
using Microsoft.Practices.Unity;

namespace SOLLALIO.Galileo.WebAPI.Helpers
{
    /// <summary>
        /// Class to support per-request lifetime management for Unity.
        /// </summary>
        public class PerHttpRequestLifetimeManager : LifetimeManager
        {
            /// <summary>
            /// Key identifier for the per-request lifetime manager.
            /// </summary>
            private readonly Guid _key = Guid.NewGuid();

            /// <summary>
            /// Retrieves the value per-request from the current http context.
            /// </summary>
            /// <returns>Key value pair.</returns>
            public override object GetValue()
            {
                return (System.Web.HttpContext.Current.Items[_key]);
            }

            /// <summary>
            /// Removes the lifetime management value per-request.
            /// </summary>
            public override void RemoveValue()
            {
                var obj = GetValue();
                System.Web.HttpContext.Current.Items.Remove(_key);
            }

            /// <summary>
            /// Sets the lifetime managed value per-request.
            /// </summary>
            /// <param name="newValue">New value to set per-request;</param>
            public override void SetValue(object newValue)
            {
                System.Web.HttpContext.Current.Items[_key] = newValue;
            }
        }
}
