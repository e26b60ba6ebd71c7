using System;

namespace SYTAREX.Services
{
    /// <summary>
    /// Simple local class definition for IW Variables
    /// </summary>
    public class IWVariable
    {
        /// <summary>
        /// Instance Variable Name
        /// </summary>
        public string Name;

        /// <summary>
        /// Instance Variable Value
        /// </summary>
        public string Value;

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public IWVariable()
        {
            this.Name = "";
            this.Value = "";
        }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="name">IW Variable Name</param>
        /// <param name="value">IW Variable Value</param>
        public IWVariable(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        /// <summary>
        /// Converts to the "Name = Value" format
        /// </summary>
        public string Join()
        {
            return this.Name + " = " + this.Value;
        }

        /// <summary>
        /// Splits a "Name = Value" string into its separate parts
        /// </summary>
        /// <param name="item">The "Name = Value" text to split.</param>
        public void Split(string item)
        {
            int loc = item.IndexOf("=");

            if (loc > 0)
            {
                this.Name = item.Substring(0, loc).Trim();
                this.Value = item.Substring(loc + 1).Trim();
            }
        }
    }
}
