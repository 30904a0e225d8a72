using UnityEngine;
using UnityEngine.UI;

public class CutoutMask : Image
{
    private Material baseMaterial;
    private Material cutoutMaterial;

    public override Material materialForRendering
    {
        get
        {
            Material currentBaseMaterial = base.materialForRendering;
            if (cutoutMaterial == null || baseMaterial != currentBaseMaterial)
            {
                if (cutoutMaterial != null)
                {
                    Destroy(cutoutMaterial);
                }
                baseMaterial = currentBaseMaterial;
                cutoutMaterial = new Material(baseMaterial);
                cutoutMaterial.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            }
            return cutoutMaterial;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (cutoutMaterial != null)
        {
            Destroy(cutoutMaterial);
        }
    }
}
