using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Globalization;
using System.Reflection;



namespace SYTAREX.Services
{
    /// <summary>
    /// This is an utility tha simplifies and adds some missing methods regarding XML in the .NET Framework
    /// </summary>
    public static class sytarexXML
    {
        static sytarexXML()
        {
            CultureInfo Ci = new CultureInfo("en-US");
            Ci.NumberFormat.NumberDecimalSeparator = ".";
            Ci.NumberFormat.CurrencyDecimalSeparator = ".";
            _NumFormat = Ci.NumberFormat;
        }

        /// <summary>
        /// Renders the value inside a XmlAttribute, creates the XmlAttribute if necessary
        /// </summary>
        /// <param name="Parent">Item where the attribute should be set</param>
        /// <param name="Name">Name of the attribute where the value should be set</param>
        /// <param name="Value">The string value to be assigned</param>
        /// <returns>The XmlAttribute holding the value</returns>
        public static XmlAttribute AddAttribute(XmlElement Parent, string Name, string Value)
        {
            XmlAttribute A = Parent.Attributes[Name];
            if (A == null)
            {
                A = Parent.OwnerDocument.CreateAttribute(Name);
                Parent.SetAttributeNode(A);
            }
            A.Value = Value;
            return A;
        }

        /// <summary>
        /// Reders an integer inside a XmlAttribute, creates the XmlAttribute if necessary
        /// </summary>
        /// <param name="Parent">Item where to create the attribute</param>
        /// <param name="Name">Name of the attribute to be used</param>
        /// <param name="Value">The int value to be assigned</param>
        /// <returns>The XmlAttribute holding the value</returns>
        public static XmlAttribute AddAttribute(XmlElement Parent, string Name, int Value)
        {
            return AddAttribute(Parent, Name, Value.ToString());
        }

        /// <summary>
        /// Reders a Boolean inside a XmlAttribute, creates the XmlAttribute if necessary
        /// </summary>
        /// <param name="Parent">Item where to create the attribute</param>
        /// <param name="Name">Name of the attribute to be used</param>
        /// <param name="Value">The boolean value to be assigned</param>
        /// <returns>The XmlAttribute holding the value</returns>
        public static XmlAttribute AddAttribute(XmlElement Parent, string Name, bool Value)
        {
            string sValue = "0";
            if (Value) { sValue = "1"; }
            return AddAttribute(Parent, Name, sValue);
        }

        /// <summary>
        /// Reders an double inside a XmlAttribute, creates the XmlAttribute if necessary
        /// </summary>
        /// <param name="Parent">Item where to create the attribute</param>
        /// <param name="Name">Name of the attribute to be used</param>
        /// <param name="Value">The double value to be assigned</param>
        /// <returns>The XmlAttribute holding the value</returns>
        public static XmlAttribute AddAttribute(XmlElement Parent, string Name, double Value)
        {
            return AddAttribute(Parent, Name, Value.ToString(_NumFormat));
        }

        /// <summary>
        /// Reders an float inside a XmlAttribute, creates the XmlAttribute if necessary
        /// </summary>
        /// <param name="Parent">Item where to create the attribute</param>
        /// <param name="Name">Name of the attribute to be used</param>
        /// <param name="Value">The float value to be rendered</param>
        /// <returns>The XmlAttribute holding the value</returns>
        public static XmlAttribute AddAttribute(XmlElement Parent, string Name, float Value)
        {
            return AddAttribute(Parent, Name, Value.ToString(_NumFormat));
        }

        /// <summary>
        /// Reders a Color inside a XmlAttribute, creates the XmlAttribute if necessary
        /// </summary>
        /// <param name="Parent">Item where to create the attribute</param>
        /// <param name="Name">Name of the attribute to be used</param>
        /// <param name="Value">The Color value to be assigned</param>
        /// <returns>The XmlAttribute holding the value</returns>
        public static XmlAttribute AddAttribute(XmlElement Parent, string Name, Color Value)
        {
            return AddAttribute(Parent, Name, Value.ToArgb().ToString());
        }

        /// <summary>
        /// Reders a Point inside a XmlAttribute, creates the XmlAttribute if necessary
        /// </summary>
        /// <param name="Parent">Item where to create the attribute</param>
        /// <param name="Name">Name of the attribute to be used</param>
        /// <param name="Value">The Point value to be assigned</param>
        /// <returns>The XmlAttribute holding the value</returns>
        public static XmlAttribute AddAttribute(XmlElement Parent, string Name, Point Value)
        {
            return AddAttribute(Parent, Name, PointFormat(Value));
        }

        /// <summary>
        /// Reders a Size inside a XmlAttribute, creates the XmlAttribute if necessary
        /// </summary>
        /// <param name="Parent">Item where to create the attribute</param>
        /// <param name="Name">Name of the attribute to be used</param>
        /// <param name="Value">The Size value to be assigned</param>
        /// <returns>The XmlAttribute holding the value</returns>
        public static XmlAttribute AddAttribute(XmlElement Parent, string Name, Size Value)
        {
            return AddAttribute(Parent, Name, SizeFormat(Value));
        }

        /// <summary>
        /// Reders a SizeF inside a XmlAttribute, creates the XmlAttribute if necessary
        /// </summary>
        /// <param name="Parent">Item where to create the attribute</param>
        /// <param name="Name">Name of the attribute to be used</param>
        /// <param name="Value">The SizeF value to be assigned</param>
        /// <returns>The XmlAttribute holding the value</returns>
        public static XmlAttribute AddAttribute(XmlElement Parent, string Name, SizeF Value)
        {
            return AddAttribute(Parent, Name, SizeFormat(Value));
        }

        /// <summary>
        /// Determines if the specified XmlAttribute exists
        /// Primaly used for simple to write code blocks for optional properties
        /// </summary>
        /// <param name="Parent">The element of which attribute you need to determine weither it exists</param>
        /// <param name="Name">The name of the attribute to be looked for in the current parent</param>
        /// <returns>If the attribute exists</returns>
        public static bool AttributeExists(XmlElement Parent, string Name)
        {
            return Parent.HasAttribute(Name);
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as an string
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>String value contained on attribute or empty if not found</returns>
        public static string GetAttribute(XmlNode Parent, string Name)
        {
            string Result = "";
            try
            {
                if (Parent.Attributes[Name] != null)
                {
                    Result = Parent.Attributes[Name].Value;
                }
            }
            catch
            {
            }
            return Result;
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as an string
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>String value contained on attribute or empty if not found</returns>
        public static string GetAttribute(XmlNode Parent, string Name, string Default)
        {
            string Result = GetAttribute(Parent, Name);
            if (Result.Length == 0) return Default;
            return Result;
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as a boolean
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Boolean value contained on the attribute</returns>
        public static bool GetAttributeBool(XmlNode Parent, string Name)
        {
            return GetAttributeBool(Parent, Name, false);
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as a boolean
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Boolean value contained on the attribute</returns>
        public static bool GetAttributeBool(XmlNode Parent, string Name, bool Default)
        {
            string sValue = GetAttribute(Parent, Name);
            bool Result = Default;
            if (string.Compare(sValue, "true", true) == 0 || sValue == "1")
                Result = true;
            if (string.Compare(sValue, "false", true) == 0 || sValue == "0")
                Result = false;

            return Result;
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as an integer
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Integer value contained on the attribute</returns>
        public static int GetAttributeInt(XmlNode Parent, string Name)
        {
            return GetAttributeInt(Parent, Name, 0);
        }
        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as an integer
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Integer value contained on the attribute</returns>
        public static int GetAttributeInt(XmlNode Parent, string Name, int Default)
        {
            string sValue = GetAttribute(Parent, Name);
            if (sValue.Length == 0) return Default;
            try { return int.Parse(sValue); }
            catch
            {
            }
            return Default;
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as an integer
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Integer value contained on the attribute</returns>
        public static int GetAttributeInt32(XmlNode Parent, string Name)
        {
            return GetAttributeInt32(Parent, Name, 0);
        }
        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as an integer
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Integer value contained on the attribute</returns>
        public static int GetAttributeInt32(XmlNode Parent, string Name, int Default)
        {
            string sValue = GetAttribute(Parent, Name);
            if (sValue.Length == 0) return Default;
            try { return int.Parse(sValue); }
            catch
            {
            }
            return Default;
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as a float
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Float value contained on the attribute</returns>
        public static float GetAttributeFloat(XmlNode Parent, string Name)
        {
            return GetAttributeFloat(Parent, Name, 0F);
        }
        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as a float
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Float value contained on the attribute</returns>
        public static float GetAttributeFloat(XmlNode Parent, string Name, float Default)
        {
            string sValue = GetAttribute(Parent, Name);
            if (sValue.Length == 0) return Default;
            try { return float.Parse(sValue, _NumFormat); }
            catch
            {
            }
            return Default;
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as a double
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Double value contained on the attribute</returns>
        public static double GetAttributeDouble(XmlNode Parent, string Name)
        {
            return GetAttributeDouble(Parent, Name, 0.0);
        }
        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as a double
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Double value contained on the attribute</returns>
        public static double GetAttributeDouble(XmlNode Parent, string Name, double Default)
        {
            string sValue = GetAttribute(Parent, Name);
            if (sValue.Length == 0) return Default;
            try { return double.Parse(sValue, _NumFormat); }
            catch
            {
            }
            return Default;
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as a Color
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Color value contained on the attribute</returns>
        public static Color GetAttributeColor(XmlNode Parent, string Name)
        {
            return GetAttributeColor(Parent, Name, Color.Black);
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as a Color
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <param name="Default">Default color if existing attribute can't be decoded as a color</param>
        /// <returns>Color value contained on the attribute</returns>
        public static Color GetAttributeColor(XmlNode Parent, string Name, Color Default)
        {
            Color Result = Default;
            string sValue = GetAttribute(Parent, Name);
            if (sValue.Length > 0)
                try
                {
                    Result = Color.FromArgb(int.Parse(sValue));
                }
                catch { }
            return Result;
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as a Point
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Point value contained on the attribute</returns>
        public static Point GetAttributePoint(XmlNode Parent, string Name, Point Default)
        {
            string sValue = GetAttribute(Parent, Name);
            if (sValue.Length == 0) return Default;
            try
            {
                Point Result = Default;
                PointParse(sValue, ref Result);
                return Result;
            }
            catch
            {
            }
            return Default;
        }

        /// <summary>
        /// Retrieves from the collection of attributes a value and returns it's contents as a Size
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>Size value contained on the attribute</returns>
        public static Size GetAttributeSize(XmlNode Parent, string Name, Size Default)
        {
            string sValue = GetAttribute(Parent, Name);
            if (sValue.Length == 0) return Default;
            try
            {
                Size Result = Default;
                SizeParse(sValue, ref Result);
                return Result;
            }
            catch
            {
            }
            return Default;
        }

        /// <summary>
        /// Reetrieves from the collection of attributes a value and returns it's contents as a SizeF
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>SizeF value contained on the attribute</returns>
        public static SizeF GetAttributeSizeF(XmlNode Parent, string Name)
        {
            return GetAttributeSizeF(Parent, Name, new SizeF());
        }

        /// <summary>
        /// Reetrieves from the collection of attributes a value and returns it's contents as a SizeF
        /// </summary>
        /// <param name="Parent">Item where the attribute will be searched</param>
        /// <param name="Name">Name of the attribute to be searched</param>
        /// <returns>SizeF value contained on the attribute</returns>
        public static SizeF GetAttributeSizeF(XmlNode Parent, string Name, SizeF Default)
        {
            string sValue = GetAttribute(Parent, Name);
            if (sValue.Length == 0) return Default;
            try
            {
                SizeF Result = Default;
                SizeParse(sValue, ref Result);
                return Result;
            }
            catch
            {
            }
            return Default;
        }
        /// <summary>
        /// Finds an element among the specified parent's child nodes
        /// </summary>
        /// <param name="Parent">Item where you want to locate the child node</param>
        /// <param name="Name">Name of the child node to be located</param>
        /// <returns>First XmlElement found</returns>
        public static XmlElement FindNode(XmlNode Parent, string Name)
        {
            foreach (XmlElement E in Parent.ChildNodes.OfType<XmlElement>())
            {
                if (string.Compare(Name, E.Name, true) == 0) return E;
            }
            return null;
        }

        /// <summary>
        /// Adds an element to the document and appends it to the specified Parent
        /// </summary>
        /// <param name="Parent">Element where the newly created element will be appended to as a child node</param>
        /// <param name="Name">Name of the node to be created and appended</param>
        /// <returns>Newly created node</returns>
        public static XmlElement AddElement(XmlNode Parent, string Name)
        {
            XmlElement Result;
            if (Parent is XmlDocument)
                Result = ((XmlDocument)Parent).CreateElement(Name);
            else
                Result = Parent.OwnerDocument.CreateElement(Name);

            Parent.AppendChild(Result);
            return Result;
        }

        /// <summary>
        /// Adds an element to the document and appends it to the specified Parent
        /// </summary>
        /// <param name="Parent">Element where the newly created element will be appended to as a child node</param>
        /// <param name="Name">Name of the node to be created and appended</param>
        /// <param name="Text">Text for nodes that hold only text</param>
        /// <returns>Newly created node</returns>
        public static XmlElement AddElement(XmlNode Parent, string Name, string Text)
        {
            XmlElement Result = AddElement(Parent, Name);
            if (Text.Length > 0)
                Result.InnerText = Text;
            return Result;
        }

        /// <summary>
        /// Adds an element to the document and appends it to the specified Parent
        /// </summary>
        /// <param name="Parent">Element where the newly created element will be appended to as a child node</param>
        /// <param name="Name">Name of the node to be created and appended</param>
        /// <param name="Text">Text for nodes that hold only text</param>
        /// <param name="Attribs">List of atributes to be appended to node of the form: Name="Value" pairs</param>
        /// <returns>Newly created node</returns>
        public static XmlElement AddElement(XmlNode Parent, string Name, string Text, params string[] Attribs)
        {
            XmlElement Result = AddElement(Parent, Name, Text);
            for (int I = 0; I < Attribs.Length; I += 2)
            {
                AddAttribute(Result, Attribs[I], Attribs[I + 1]);
            }
            return Result;
        }


        public static string SizeFormat(Size size)
        {
            return size.Width.ToString(_NumFormat) + "," + size.Height.ToString(_NumFormat);
        }

        public static string SizeFormat(SizeF size)
        {
            return size.Width.ToString(_NumFormat) + "," + size.Height.ToString(_NumFormat);
        }

        public static string PointFormat(Point Location)
        {
            return Location.X.ToString(_NumFormat) + "," + Location.Y.ToString(_NumFormat);
        }

        public static string PointFormat(PointF Location)
        {
            return Location.X.ToString(_NumFormat) + "," + Location.Y.ToString(_NumFormat);
        }

        public static string PointFormat(int X, int Y)
        {
            return X.ToString(_NumFormat) + "," + Y.ToString(_NumFormat);
        }

        public static string PointFormat(float X, float Y)
        {
            return X.ToString(_NumFormat) + "," + Y.ToString(_NumFormat);
        }

        public static void SizeParse(string PointString, ref Size size)
        {
            int W = size.Width;
            int H = size.Height;
            PointParse(PointString, ref W, ref H);
            size.Width = W;
            size.Height = H;
        }
        public static void SizeParse(string PointString, ref SizeF size)
        {
            float W = size.Width;
            float H = size.Height;
            PointParse(PointString, ref W, ref H);
            size.Width = W;
            size.Height = H;
        }
        public static void PointParse(string PointString, ref Point Location)
        {
            int Left = Location.X;
            int Top = Location.Y;
            PointParse(PointString, ref Left, ref Top);
            Location.X = Left;
            Location.Y = Top;
        }

        public static void PointParse(string PointString, ref PointF Location)
        {
            float Left = Location.X;
            float Top = Location.Y;
            PointParse(PointString, ref Left, ref Top);
            Location.X = Left;
            Location.Y = Top;
        }

        public static void PointParse(string PointString, ref int X, ref int Y)
        {
            string[] SLOC = PointString.Split(',');
            if (SLOC.Length == 2)
            {
                X = int.Parse(SLOC[0], _NumFormat);
                Y = int.Parse(SLOC[1], _NumFormat);
            }
        }

        public static void PointParse(string PointString, ref float X, ref float Y)
        {
            string[] SLOC = PointString.Split(',');
            if (SLOC.Length == 2)
            {
                X = float.Parse(SLOC[0], _NumFormat);
                Y = float.Parse(SLOC[1], _NumFormat);
            }
        }

        #region Base64 Encoding\Decoding Functions

        /// <summary>
        /// This function serializes a bitmap into Base-64 encoded text, using the Png format.
        /// </summary>
        /// <param name="image">A .Net Bitmap Object.</param>
        /// <returns>
        /// A Base-64 encoded string style version of all the image's bytes, with
        /// bytes 0 through n.
        /// </returns>
        public static string BitmapToBase64(Bitmap image)
        {
            return BitmapToBase64(image, ImageFormat.Png);
        }

        /// <summary>
        /// This function serializes the contents of the image into Base-64 encoded text
        /// </summary>
        /// <param name="image">Any Image Object</param>
        /// <param name="Format">The ImageFormat used to encode the image</param>
        /// <returns>The Base 64 Encoded string of the image, or empty if it fails</returns>
        public static string BitmapToBase64(Image image, ImageFormat Format)
        {
            try
            {
                string Result;

                MemoryStream ms = new MemoryStream();
                image.Save(ms, Format);
                Result = Convert.ToBase64String(ms.ToArray());
                ms.Close();

                return Result;
            }
            catch (Exception)
            {
                return "";
            }
        }


        /// <summary>
        /// This function returns a bitmap upon being passed a Base-64 encoded string.
        /// </summary>
        /// <param name="base64">Base64 string generated by BitmapToBase64()</param>
        /// <returns>A Bitmap Constructed from Base64-encoded string.</returns>
        public static Image BitmapFromBase64(string base64)
        {
            if (base64.Length == 0)
                return null;
            try
            {
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64));
                Bitmap Result = new Bitmap(Bitmap.FromStream(ms));
                ms.Close();
                return Result;
            }
            catch
            {
                return null;
            }
        }

        #endregion
        private static NumberFormatInfo _NumFormat;

        /// <summary>
        /// This method takes an Object and stores the values of all its public fields
        /// and properties as attributes of the given XmlElement.
        /// </summary>
        /// <param name="element">The XmlElement that will take all the element's properties</param>
        /// <param name="SourceObject">An object.</param>
        public static void ElementObjectSave(XmlElement element, object SourceObject)
        {
            ElementObjectSaveFields(element, SourceObject);
            ElementObjectSaveProperties(element, SourceObject);
        }

        public static void ElementObjectSaveProperties(XmlElement element, object SourceObject)
        {
            Type MyType = SourceObject.GetType();
            foreach (PropertyInfo mfi in MyType.GetProperties())
            {
                SetElementAttributre(element, SourceObject, mfi.PropertyType, mfi.Name);
            }
        }
        public static void ElementObjectSaveFields(XmlElement element, object SourceObject)
        {
            Type MyType = SourceObject.GetType();
            foreach (FieldInfo mfi in MyType.GetFields())
            {
                SetElementAttributre(element, SourceObject, mfi.FieldType, mfi.Name);
            }
        }

        private static void SetElementAttributre(XmlElement element, object SourceObject, Type type, string Name)
        {
            if (type == typeof(bool))
                AddAttribute(element, Name, (bool)Munger.GetValue(SourceObject, Name));
            else if (type == typeof(Color))
                AddAttribute(element, Name, (Color)Munger.GetValue(SourceObject, Name));
            else if (type == typeof(Point))
                AddAttribute(element, Name, (Point)Munger.GetValue(SourceObject, Name));
            else if (type == typeof(Size))
                AddAttribute(element, Name, (Size)Munger.GetValue(SourceObject, Name));
            else
                element.SetAttribute(Name, SafeDataCaster.ToString(Munger.GetValue(SourceObject, Name), ""));
        }

        public static void ElementObjectLoad(XmlElement element, object SourceObject)
        {
            ElementObjectLoadFields(element, SourceObject);
            ElementObjectLoadProperties(element, SourceObject);
        }

        public static void ElementObjectLoadProperties(XmlElement element, object SourceObject)
        {
            Type MyType = SourceObject.GetType();
            foreach (PropertyInfo mfi in MyType.GetProperties())
            {
                if (element.HasAttribute(mfi.Name))
                {
                    GetElementAttributre(element, SourceObject, mfi.PropertyType, mfi.Name);
                }
            }
        }
        public static void ElementObjectLoadFields(XmlElement element, object SourceObject)
        {
            Type MyType = SourceObject.GetType();
            foreach (FieldInfo mfi in MyType.GetFields())
            {
                if (element.HasAttribute(mfi.Name))
                {
                    GetElementAttributre(element, SourceObject, mfi.FieldType, mfi.Name);
                }

            }
        }

        private static void GetElementAttributre(XmlElement element, object SourceObject, Type type, string Name)
        {
            if (type == typeof(bool))
                Munger.SetValue(SourceObject, Name,
                    sytarexXML.GetAttributeBool(element, Name));
            else if (type == typeof(Color))
                Munger.SetValue(SourceObject, Name,
                    sytarexXML.GetAttributeColor(element, Name));
            else if (type == typeof(Point))
                Munger.SetValue(SourceObject, Name,
                    sytarexXML.GetAttributePoint(element, Name, new Point()));
            else if (type == typeof(Size))
                Munger.SetValue(SourceObject, Name,
                    sytarexXML.GetAttributeSize(element, Name, new Size()));
            else if (type == typeof(int))
                Munger.SetValue(SourceObject, Name,
                    sytarexXML.GetAttributeInt(element, Name));
            else if (type == typeof(float))
                Munger.SetValue(SourceObject, Name,
                    sytarexXML.GetAttributeFloat(element, Name));
            else if (type == typeof(double))
                Munger.SetValue(SourceObject, Name,
                    sytarexXML.GetAttributeDouble(element, Name));
            else
                Munger.SetValue(SourceObject, Name,
                    sytarexXML.GetAttribute(element, Name));
        }

    }
}
