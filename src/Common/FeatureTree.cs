using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// A node of the page and feature tree of itdrvp_tui.xml. Nodes are matched by reference, so
    /// the tree is read once and handed out as it is.
    /// </summary>
    public class FeatureTree
    {
        public FeatureTree()
        {
            this.Items = new List<FeatureTree>();
        }

        /// <summary>
        /// A page id, or for a feature the driver's capability name.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The string key of a page or group, or the kind of a button.
        /// </summary>
        public string Name { get; set; }

        public PageItemType Type { get; set; }

        /// <summary>
        /// The id of the top-level page that a button opens.
        /// </summary>
        public string PupUp { get; set; }

        /// <summary>
        /// The string section of a group moved from another page; null uses the page's own id.
        /// </summary>
        public string OriginalPageId { get; set; }

        public List<FeatureTree> Items { get; private set; }

        /// <summary>
        /// Reads an Item node and its Item children (ID, NAME, TYPE, POPUP and SECTION
        /// attributes). A node without TYPE is a page reference, of which only the id is read.
        /// </summary>
        internal static FeatureTree Read(XElement element)
        {
            var node = new FeatureTree
            {
                Id = (string)element.Attribute(Defs.Attributes.DEF_ATTR_ID),
                Name = (string)element.Attribute(Defs.Attributes.DEF_ATTR_NAME),
                PupUp = (string)element.Attribute(Defs.Attributes.DEF_ATTR_POPUP),
                OriginalPageId = (string)element.Attribute(Defs.Attributes.DEF_ATTR_SECTION)
            };
            var type = (string)element.Attribute(Defs.Attributes.DEF_ATTR_TYPE);
            if (type != null)
            {
                node.Type = (PageItemType)Enum.Parse(typeof(PageItemType), type);
            }
            node.Items.AddRange(element.Elements(Defs.DEF_NODE_ITEM).Select(Read));
            return node;
        }
    }

    public partial class FeatureService
    {
        private FeatureTree featureTree;

        /// <summary>
        /// Reads the tree from the document whose root holds the top-level pages.
        /// </summary>
        public void LoadFeatureTree(XDocument doc)
        {
            this.featureTree = FeatureTree.Read(doc.Root);
        }

        public FeatureTree GetFeatureTree()
        {
            return this.featureTree;
        }
    }
}
