/*
 * Keeps named values per processor in a two-level dictionary, the outer level keyed by the
 * processor object and the inner by value name. A missing value can be created through an optional
 * factory.
 */
using System;
using System.Collections.Generic;

namespace DataStream.Engine.Job.Shared
{
    public class ContextDataStore
    {
        /// <summary>
        /// The outer key uses the processor's own equality, so each distinct processor instance
        /// gets its own set of names.
        /// </summary>
        private readonly Dictionary<object, Dictionary<string, object>> _dictStore = 
            new Dictionary<object, Dictionary<string, object>>();

        #region Plugin Store

        /// <summary>
        /// Without a factory, a missing value returns null and nothing is stored.
        /// </summary>
        public TValue GetValue<TProc, TValue>(TProc processor, string valueName)
            where TValue : class 
            => this.GetValue<TProc, TValue>(processor, valueName, null);

        public TValue GetValue<TProc, TValue>(TProc processor, string valueName, Func<TValue> funcCreate)
            where TValue : class
        {
            TValue value = null;

            Dictionary<string, object> plugValues;
            object objValue = null;

            // A processor's inner dictionary is created on first access, even on a plain read.
            if (!this._dictStore.TryGetValue(processor, out plugValues))
            {
                plugValues = new Dictionary<string, object>();
                this._dictStore.Add(processor, plugValues);
            }

            // A stored value of another type reads as null through the as cast.
            if (plugValues.TryGetValue(valueName, out objValue))
                value = objValue as TValue;

            // GetValue(p, "buffer", () => new StringBuilder()) creates and stores a builder on the
            // first call and returns that same builder afterwards; a stored value of the wrong
            // type is overwritten by the factory result.
            if (value == null && funcCreate != null)
            {
                value = funcCreate();
                plugValues[valueName] = value;
            }

            return value;
        }

        #endregion
    }
}
