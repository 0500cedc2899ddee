using System.Collections.Generic;

namespace UHPC_Plot.Model
{
    /// <summary>
    /// A named graph view: the details of each graph, top left, top right, bottom left and
    /// bottom right.
    /// </summary>
    public class UserView
    {
        public UserView()
        {
        }

        public UserView(string viewName, List<GraphDetails> graphDetailsList)
        {
            ViewName = viewName;
            GraphDetailsList = graphDetailsList;
        }

        public string ViewName { get; set; }

        public List<GraphDetails> GraphDetailsList { get; set; } = new List<GraphDetails>();
    }
}
