/*
 * An invisible UI graphic that draws no geometry but can still receive raycasts.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class Empty4Raycast : MaskableGraphic
    {      
		protected Empty4Raycast()
        {
            useLegacyMeshGeneration = false;
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
			toFill.Clear();
        }
    }
}
