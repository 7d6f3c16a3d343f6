#define LOG_ERRORS
using UnityEngine;

public class TextMeshManager : MonoBehaviour
{
	public TextMeshStyleManager.TextMeshStyle fontStyle = TextMeshStyleManager.TextMeshStyle.Default;
	
	private TextMesh textMesh;
	
	/// <summary>
	/// Swaps in the style's font and material but keeps the shader the renderer started with.
	/// </summary>
	void Awake()
	{		
		textMesh = gameObject.GetComponent<TextMesh>();
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		
		// Read before the material is replaced, since assigning font.material would lose it.
		Shader shader = meshRenderer.material.shader;
		
		// Instance sets the scene's TextMeshStyleManager up if its Awake has not run yet.
		Font font = TextMeshStyleManager.Instance.GetFont(fontStyle);
		textMesh.font = font;
		meshRenderer.material = font.material;
		
		meshRenderer.material.shader = shader;
	}
}
