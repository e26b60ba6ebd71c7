using System;
using System.Collections.Generic;
using System.Reflection;

namespace SYTAREX.Services
{
    public static class Munger
    {
        /// <summary>
        /// Gets the value of a specified property
        /// </summary>
        /// <param name="target">Object that contains the property</param>
        /// <param name="aspectName">Name of property we want to evaluate, can be a dotted path e.g. MainWindow.TabCtrl.CurrentItem </param>
        /// <returns></returns>
        public static object GetValue(object target, string aspectName)
        {
            if (String.IsNullOrEmpty(aspectName)) return null;

            // turn 'Container.Property.Length' into [ 'Container', 'Property', 'Length' ]
            var nestedProperties = new List<string>(aspectName.Split('.'));

            foreach (var property in nestedProperties)
            {
                if (target == null) break;

                try
                {
                    target = target.GetType().InvokeMember(property, BindingFlags.InvokeMethod | BindingFlags.GetProperty
                                                                     | BindingFlags.GetField | BindingFlags.Instance
                                                                     | BindingFlags.Public | BindingFlags.NonPublic,
                        null, target, null);
                }
                catch (MissingMethodException)
                {
                    // it could be a dictionary....
                    try
                    {
                        target = target.GetType().InvokeMember("Item", BindingFlags.GetProperty | BindingFlags.Instance
                                                                       | BindingFlags.Public,
                            null, target, new object[] { property });
                    }
                    catch
                    {
                        return String.Format("'{0}' is not a parameter-less method, property or field of type '{1}'", property, target.GetType());
                    }
                }
            }

            return target;
        }

        #region SetValue

        /// <summary>
        /// Sets the value of a specified property
        /// </summary>
        /// <param name="target">Object that contains the property</param>
        /// <param name="aspectName">Name of property we want to evaluate, can be a dotted path e.g. MainWindow.TabCtrl.CurrentItem </param>
        /// <param name="value">The value to set</param>
        public static void SetValue(object target, string aspectName, object value)
        {
            if (String.IsNullOrEmpty(aspectName)) return;

            // turn 'DataContext.Name' into [ 'DataContext', 'Name' ]
            var nestedProperties = new List<string>(aspectName.Split('.'));

            for (var i = 0; i < nestedProperties.Count - 1; i++)
            {
                if (target == null)
                    break;

                try
                {
                    target = target.GetType().InvokeMember(nestedProperties[i],
                        BindingFlags.InvokeMethod | BindingFlags.GetProperty| BindingFlags.GetField
                                                  | BindingFlags.Instance| BindingFlags.Public | BindingFlags.NonPublic, null, target, null);
                }
                catch (MissingMethodException)
                {
                    try
                    {
                        target = target.GetType().InvokeMember("Item", BindingFlags.GetProperty | BindingFlags.Instance
                                                                       | BindingFlags.Public,
                            null, target, new object[] { nestedProperties[i] });
                    }
                    catch
                    {
                        return;
                    }
                }
            }

            if (target == null) return;

            // This should be the last property
            var lastProperty = nestedProperties[nestedProperties.Count - 1];

            try
            {
                // try setting the property or field directly
                target.GetType().InvokeMember(lastProperty, BindingFlags.SetProperty | BindingFlags.SetField | BindingFlags.Instance
                                                            | BindingFlags.Public | BindingFlags.NonPublic, null, target, new object[] { value });
            }
            catch (MissingMethodException)
            {
                try
                {
                    // if failed - maybe it's a method
                    target.GetType().InvokeMember(lastProperty, BindingFlags.InvokeMethod | BindingFlags.Instance
                                                                | BindingFlags.Public | BindingFlags.NonPublic, null, target, new object[] { value });
                }
                catch (MissingMethodException)
                {
                    //if failed - must be a dictionary?
                    try
                    {
                        target = target.GetType().InvokeMember("Item", BindingFlags.SetProperty | BindingFlags.Instance
                                                                       | BindingFlags.Public, null, target, new object[] { lastProperty, value });
                    }
                    catch
                    {
                        return; // failed completely
                    }
                }
            }
        }
        #endregion
    }
}
