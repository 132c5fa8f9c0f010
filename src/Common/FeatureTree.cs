// SKELETON (being replaced by issue 4): a node of the page and feature tree of itdrvp_tui.xml.
using System.Collections.Generic;

namespace TouchBasedUI.Common
{
    public class FeatureTree
    {
        public FeatureTree()
        {
            this.Items = new List<FeatureTree>();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public PageItemType Type { get; set; }
        public string PupUp { get; set; }
        public string OriginalPageId { get; set; }
        public List<FeatureTree> Items { get; private set; }
    }
}
