namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// ConfigurationParameterAttribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigurationParameterAttribute : Attribute, System.IComparable
    {
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }

        private string category = ConfigurationParameterAttribute.DEFAULT_CATEGORY;

        /// <summary>
        /// Category
        /// </summary>
        public string Category
        {
            get { return this.category; }
            set { this.category = value; }
        }

        private string category_description = ConfigurationParameterAttribute.DEFAULT_CATEGORY_DESCRIPTION;

        /// <summary>
        /// Category Description
        /// </summary>
        public string CategoryDescription
        {
            get { return this.category_description; }
            set { this.category_description = value; }
        }

        /// <summary>
        /// Default Value
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// CategorySingleChoice
        /// </summary>
        public bool CategorySingleChoice { get; set; }

        /// <summary>
        /// Text Columns
        /// </summary>
        public int TextColumns { get; set; } 

        /// <summary>
        /// Text Rows
        /// </summary>
        public int TextRows { get; set; } 

        public static string DEFAULT_CATEGORY = "Main";

        public static string DEFAULT_CATEGORY_DESCRIPTION = "Main";

        private static Int32 DEFAULT_ORDER = Int32.MaxValue;

        private int order = ConfigurationParameterAttribute.DEFAULT_ORDER;

        /// <summary>
        /// Order of parameter in category - Order is set to Int32.MaxValue by default
        /// </summary>
        public int Order
        {
            get { return this.order; }
            set { this.order = value; }
        }

        private static Boolean DEFAULT_MANDATORY = false;

        private Boolean mandatory = ConfigurationParameterAttribute.DEFAULT_MANDATORY;

        /// <summary>
        /// Returns if parameter is mandatory
        /// </summary>
        public Boolean Mandatory
        {
            get { return this.mandatory; }
            set { this.mandatory = value; }
        }

        #region IComparable<ConfigurationParameterAttribute> Members

        public class ConfigurationParameterAttributeComparer : IComparer<ConfigurationParameterAttribute>
        {
            #region IComparer<ConfigurationParameterAttribute> Members

            public int Compare(ConfigurationParameterAttribute x, ConfigurationParameterAttribute y)
            {
                if (x.Category == ConfigurationParameterAttribute.DEFAULT_CATEGORY)
                {
                    if (y.Category != ConfigurationParameterAttribute.DEFAULT_CATEGORY)
                    {
                        return -1;
                    }
                    else
                    {
                        if (x.Order != ConfigurationParameterAttribute.DEFAULT_ORDER || y.Order != ConfigurationParameterAttribute.DEFAULT_ORDER)
                        {
                            return x.Order.CompareTo(y.Order);
                        }
                        else
                        {
                            return x.Name.CompareTo(y.Name);
                        }
                    }
                }
                else
                {
                    if (y.Category == ConfigurationParameterAttribute.DEFAULT_CATEGORY)
                    {
                        return 1;
                    }
                    if (x.Category != y.Category)
                    {
                        return x.Category.CompareTo(y.Category);
                    }
                    else
                    {
                        if (x.Order != ConfigurationParameterAttribute.DEFAULT_ORDER || y.Order != ConfigurationParameterAttribute.DEFAULT_ORDER)
                        {
                            return x.Order.CompareTo(y.Order);
                        }
                        else
                        {
                            return x.Name.CompareTo(y.Name);
                        }
                    }
                }
            }

            #endregion
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (obj.GetType() == typeof(ConfigurationParameterAttribute))
            {
                return new ConfigurationParameterAttribute.ConfigurationParameterAttributeComparer().Compare(this, obj as ConfigurationParameterAttribute);
            }
            else
            {
                throw new ArgumentException("Object is not a ConfigurationParameterAttribute", "obj");
            }
        }

        #endregion

    }
}
