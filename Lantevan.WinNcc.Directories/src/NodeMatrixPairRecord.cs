/*
 * Immutable pair of NodeMatrixRecord values, left and right. It is built either from two network
 * number and inner identifier pairs or from existing records, and its readonly fields are exposed
 * only through getters.
 */
using Lantevan.WinNcc.Directories.Data;

namespace Lantevan.WinNcc.Directories
{
	public struct NodeMatrixPairRecord
	{
		private readonly NodeMatrixRecord nodeLeft;

		private readonly NodeMatrixRecord nodeRight;

		public NodeMatrixPairRecord(int networkNumber1, int innerNetworkIdentifier1, int networkNumber2, int innerNetworkIdentifier2)
		{
			nodeLeft = new NodeMatrixRecord(networkNumber1, innerNetworkIdentifier1);
			nodeRight = new NodeMatrixRecord(networkNumber2, innerNetworkIdentifier2);
		}

		public NodeMatrixPairRecord(NodeMatrixRecord nodeLeft, NodeMatrixRecord nodeRight)
		{
			this.nodeLeft = nodeLeft;
			this.nodeRight = nodeRight;
		}

		public NodeMatrixRecord NodeLeft
		{
			get
			{
				return nodeLeft;
			}
		}

		public NodeMatrixRecord NodeRight
		{
			get
			{
				return nodeRight;
			}
		}

		public override string ToString()
		{
			// Prints left then right as network number and inner identifier, e.g. "1 26 - 2 3".
			return string.Format("{0} {1} - {2} {3}", NodeLeft.NetworkNumber, NodeLeft.InnerNetworkIdentifier, NodeRight.NetworkNumber, NodeRight.InnerNetworkIdentifier);
		}
	}
}
