/*
 * Reads every coordinator pair row from a procedure that takes no parameters and turns each row
 * into a NodeMapExt holding both coordinator ids and their numbers inside the network. Column
 * ordinals are resolved once before the loop, and records keep row order.
 */
namespace Lantevan.WinNcc.Directories
{
    using System.Collections.Generic;

    public class NodeMapExtBuilder : DictionaryBuilderBase
    {
        public List<NodeMapExt> FillNodeMapExt()
        {
            var nodeMapExts = new List<NodeMapExt>();
            using (var reader = new Reader("Ncc.usp_FillNodeMapExt"))
            {
                int id1 = reader.GetOrdinal("CoordinatorId1");
                int id2 = reader.GetOrdinal("CoordinatorId2");
                int number1 = reader.GetOrdinal("NumberInsideNetwork1");
                int number2 = reader.GetOrdinal("NumberInsideNetwork2");

                while (reader.Read())
                {
                    int coordinatorId1 = reader.GetInt32(id1);
                    int coordinatorId2 = reader.GetInt32(id2);
                    int numberInsideNetwork1 = reader.GetInt32(number1);
                    int numberInsideNetwork2 = reader.GetInt32(number2);

                    nodeMapExts.Add(CreateMap(coordinatorId1, coordinatorId2, numberInsideNetwork1, numberInsideNetwork2));
                }
            }

            return nodeMapExts;
        }

        /// <summary>
        /// Each side's id and number stay together: Id1 with NumberCoordinatorInsideNetwork1, Id2
        /// with NumberCoordinatorInsideNetwork2.
        /// </summary>
        private NodeMapExt CreateMap(int coordinatorId1, int coordinatorId2, int numberInsideNetwork1, int numberInsideNetwork2)
        {
            var map = new NodeMapExt
                          {
                              Id1 = coordinatorId1,
                              Id2 = coordinatorId2,
                              NumberCoordinatorInsideNetwork1 = numberInsideNetwork1,
                              NumberCoordinatorInsideNetwork2 = numberInsideNetwork2
                          };
            return map;
        }
    }
}
