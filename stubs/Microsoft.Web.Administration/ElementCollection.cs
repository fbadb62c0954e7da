// Stand-in for IIS's Microsoft.Web.Administration (its collections): a collection is the view on the child
// elements of one name under an element of the ServerManager's XML file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The objects of the child elements of one name under an element.
    /// </summary>
    public abstract class ElementCollection<T> : IEnumerable<T>
    {
        /// <summary>The element whose children the collection holds.</summary>
        protected readonly XElement element;
        private readonly string name;
        private readonly Func<XElement, T> view;

        internal ElementCollection(XElement element, string name, Func<XElement, T> view)
        {
            this.element = element;
            this.name = name;
            this.view = view;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return element.Elements(name).Select(view).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
