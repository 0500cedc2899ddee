/*
 * A serializable list of RDLight3D objects that adds no members beyond those of List.
 */
using System;
using System.Collections.Generic;



namespace ElvaRo.RenderingDefinitions
{
	[Serializable]
	internal class RDLight3DList : List<RDLight3D>
	{
		public RDLight3DList(): base()
		{
		}
	}
}
