// Stand-in for the PageDesigner namespace of the product's other assemblies, which are not here.
using System;
using System.Collections.Generic;

namespace PageDesigner
{
    public class BoardPageDesigner
    {
        public List<DesignerControl> AllChildren { get; set; } = new List<DesignerControl>();
        public List<DesignerControl> Children { get; set; } = new List<DesignerControl>();
        public List<DesignerControl> ScreenTemplateControls { get; set; } = new List<DesignerControl>();
        public void RefreshStringSubstitutionControls()
        {
            // No string substitution control is hosted by this stand-in: nothing to refresh.
        }
    }

    public class DesignerControl
    {
        public bool IsEnabled { get; set; } = true;
        public List<DesignerControl> Children { get; set; } = new List<DesignerControl>();
    }
}
