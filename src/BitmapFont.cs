/*
 * Renders a string as a mesh of textured quads, one per glyph, using glyph metrics parsed from an
 * XML text asset and one material per atlas texture. LoadFontData pulls the materials, glyph XML
 * and character and line spacing for the selected FontStyle from FontStyleManager, and
 * ParseFontData fills the character dictionary and sets scale and lineHeight. ShowFont then lays
 * out the text inside BoxSize with word wrapping, alignment and inline color tags, and builds
 * vertices, UVs, per-atlas submesh triangles and vertex colors into a new mesh. Tag colors stay in
 * vertsMarked after a build, so ColorFont can retint the mesh without losing them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.IO;
using System.Text;

public class BitmapFont : MonoBehaviour
{
	
	public string text;
	/// <summary>
	/// Index passed to FontStyleManager.Instance.GetFont; a change only takes effect after
	/// LoadFontData or Refresh.
	/// </summary>
	public int FontStyle;
	
	public TextV textV = TextV.Middle;
	public TextH textH = TextH.Center;
	
	/// <summary>
	/// Width and height of the layout box in local units, centered on the object; wrapping and
	/// alignment measure against it, and OnDrawGizmos outlines it.
	/// </summary>
	public Vector2 BoxSize = new Vector2(10, 5);
	
	public Color FontColor = new Color(1f, 1f, 1f, 1f);
	/// <summary>
	/// Sets the glyph scale as 1 / (FontSize / (FontPixelSize / 100)); with FontSize 50 and
	/// FontPixelSize 25 that is 1 / 200 = 0.005 units per glyph unit. It also sizes the pen step
	/// CharSpace * FontPixelSize * 0.001.
	/// </summary>
	public float FontPixelSize = 25f;
	
	public enum TextH{
		Left = 0,
		Center = 1,
		Right = 2,
	}
	
	public enum TextV{
		Top = 0,
		Middle = 1,
		Down = 2,
	}
	
	//data from font
	private Material[] FontMaterialsData;
	private TextAsset GlyphsData;
	private float CharSpace;
	private int LineSpace;
	
	private int FontSize { get; set; }

	private int FontSpace { get; set; }

	private int FontPadding { get; set; }
	
	/// <summary>
	/// Base LetterInfo for each character in the glyph XML; LoadFontData clears it before reparsing
	/// because Dictionary.Add throws on a key that already exists.
	/// </summary>
	private Dictionary<char, LetterInfo> lettersDictionary = new Dictionary<char, LetterInfo>();
	
	private Mesh mesh;
	/// <summary>
	/// Set in ParseFontData from the tallest glyph and LineSpace; layout moves pointerY down by it
	/// for each new line and compares it against the box height.
	/// </summary>
	private float lineHeight;
	private float scale;

	/// <summary>
	/// Maps a vertex index to its tag color; CreateVerticles fills it and SetColor reads it.
	/// </summary>
	private Dictionary<int, Color> vertsMarked = new Dictionary<int, Color>();
	
	/// <summary>
	/// The MeshRenderer and MeshFilter are needed because ShowFont fetches both with GetComponent.
	/// </summary>
	public static GameObject CreateBitmapFontComponent()
	{
		GameObject BmFont = new GameObject("Bitmap Font");
        BmFont.AddComponent<MeshRenderer>();
        BmFont.AddComponent<MeshFilter>();
        BmFont.AddComponent<BitmapFont>();
		
		return BmFont;
	}
	
	public Color TextColor
	{
		get { return FontColor; }
		// Only rewrites the vertex colors of the current mesh; the layout is not rebuilt.
		set { FontColor = value;  ColorFont();}
	}
	
	public string Text
	{
		get { return text; }
		set
		{ 
			text = value;
			
			// Loads font data on first use, so text set before Start still renders.
			if(FontMaterialsData == null || GlyphsData == null)
				LoadFontData();
			ShowFont();
		}
	}
	
	void ColorFont()
	{
		if(mesh != null)
		{
			// Colors are rebuilt for every vertex, and tag-colored vertices keep their RGB while
			// taking the new alpha.
			Color[] colorUpdate = SetColor(FontColor, mesh.vertices.Length);
			mesh.colors = colorUpdate;
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(gameObject.transform.position, new Vector3(BoxSize.x, BoxSize.y, 0.1f));
	}
	
	void Start()
	{
		LoadFontData();
		
		if(text != null)
			ShowFont();
	}

	/// <summary>
	/// FontMaterialsData has to be assigned before ParseFontData runs, because parsing reads each
	/// atlas texture's size from these materials.
	/// </summary>
	public void LoadFontData()
	{
		FontStyleManager.FontStyleInfo font = FontStyleManager.Instance.GetFont(FontStyle);
		FontMaterialsData = font.material;
		GlyphsData = font.glyphs;
		CharSpace = font.charSpace;
		LineSpace = font.lineSpace;
		lettersDictionary.Clear();
		ParseFontData();
	}
	
	public void Refresh()
	{
		LoadFontData();
		
		if (text != null)
			ShowFont();
	}

	
	public void ShowFont()
	{
		if(FontMaterialsData != null && GlyphsData != null)
		{
			// scale is recomputed here so FontPixelSize edits apply on the next build; lineHeight
			// is only recomputed by ParseFontData.
			scale = 1.0f / (FontSize / (FontPixelSize / (100f)));
			
			List<LetterInfo> letters = GetLettersInfo(text ?? string.Empty, BoxSize);
			Vector3[] verticesList = CreateVerticles(letters, scale, lineHeight);
			Vector2[] uvList = CreateUVs(letters);
			// Each letter adds exactly four UVs, so uvList.Length / 4 equals the number of
			// letters.
			List<int>[] triangles = CreateTriangles(uvList.Length / 4, letters);
			Color[] color = SetColor(FontColor, verticesList.Length);
			
			// Every build creates a new Mesh, so the previous one is destroyed before it is
			// replaced.
			Destroy(mesh);
			mesh = CreateMesh(verticesList, uvList, triangles, color);
			GetComponent<MeshFilter>().sharedMesh = mesh;
			
			MeshRenderer renderer = GetComponent<MeshRenderer>();
			renderer.sharedMaterials = FontMaterialsData;
			for (int i = 0; i < FontMaterialsData.Length; ++i) 
			{
				Texture2D texture = (Texture2D)FontMaterialsData[i].mainTexture;
				renderer.sharedMaterials[i].mainTexture = texture;
			}
		}
		else Debug.Log("<color=yellow><b>BMFont Debug: </b></color><color=red><b>No material or glyphs data specified</b></color>");
	}
	
	/// <summary>
	/// Lays out the text in one pass with a pen (pointerX, pointerY) that starts at the object
	/// center and moves a fixed CharSpace step per character. It wraps when the pen passes
	/// boxSize.x, moves whole words to a new line, breaks on '\n' and reads
	/// &lt;color=RRGGBB&gt;...&lt;/color&gt; tags. Letters go into totalLetters in drawing order
	/// and into processLetters grouped by line. Empty lines are then dropped and every line is
	/// shifted for textH and textV. The returned list holds the same LetterInfo objects that were
	/// aligned.
	/// </summary>
	private List<LetterInfo> GetLettersInfo(string text, Vector2 boxSize)
	{
		
		List<LetterInfo> totalLetters = new List<LetterInfo>();
		
        List<List<LetterInfo>> processLetters = new List<List<LetterInfo>>();
		
		float offsetX = 0.0f;
		float pointerX = offsetX;
		float pointerY = 0f;
		
		bool markup = false;
		
		Color color = new Color();
		bool colorMarkup = false;
		
		StringBuilder tagText = new StringBuilder();
		
		List<LetterInfo> lettersInLine = new List<LetterInfo>();
		
		List<LetterInfo> wordLetters = new List<LetterInfo>();
		
		foreach (char c in text)
        {
			// Characters are handled only while the finished line count times lineHeight stays
			// within boxSize.y; every later character is skipped with a log message.
			if((processLetters.Count * lineHeight) <= boxSize.y)
			{			
				if(!markup)
				{
					// A character the font lacks, including a space, newline or '<' the font has
					// no glyph for, still moves the pen one step and can break the line, so it
					// shows as a gap.
					if(!lettersDictionary.ContainsKey(c))
					{
						pointerX += CharSpace*(FontPixelSize*0.001f);
						if(pointerX > boxSize.x) 
						{
							pointerX = offsetX;  
							pointerY-=lineHeight; 
							processLetters.Add(lettersInLine);
							lettersInLine = new List<LetterInfo>();
						}
					}
					
					if(CheckIfSpecialChar(c) == false && lettersDictionary.ContainsKey(c))
					{
						LetterInfo baseInfo = lettersDictionary[c];
						
						// The dictionary entry is copied so that per-instance offsets and colors
						// never change the shared base data.
						LetterInfo info = new LetterInfo(baseInfo.atlas, baseInfo.UVs, baseInfo.size, baseInfo.charOffsetX, baseInfo.charOffsetY);
						info.AddOffset(pointerX, pointerY);
						
						totalLetters.Add(info);
						
						// The step is the same for every glyph whatever its width: CharSpace 20
						// with FontPixelSize 25 gives 20 * 0.025 = 0.5 units per character.
						pointerX += CharSpace*(FontPixelSize*0.001f);
						
						lettersInLine.Add(info);
						
						wordLetters.Add(info);
						
						if(colorMarkup)
						{
							info.AddColor(color);
						}
						
						// wordLetters holds the word being built (cleared at every space,
						// newline or tag start); when the next letter would cross the box edge,
						// the whole word moves down to a new line.
						if(pointerX + (baseInfo.size.x*scale*2.0f)> boxSize.x)
						{
							//word to long and goes out of the sentence
														
							foreach(LetterInfo loop in wordLetters)
							{
								lettersInLine.Remove(loop);
							}
							
							pointerX = offsetX;
							pointerY-=lineHeight;
							
							// The line closed here can be empty when the word started it; empty
							// lines are removed after the pass.
							processLetters.Add(lettersInLine);
							lettersInLine = new List<LetterInfo>();
							
							// The word is placed again from the left margin, one step per letter,
							// so pointerX ends just after it.
							foreach(LetterInfo loop in wordLetters)
							{
								loop.offsetX = pointerX;
								loop.offsetY = pointerY;
								pointerX += CharSpace*(FontPixelSize*0.001f);
								lettersInLine.Add(loop);
							}
						}
					}
					else
					{
						if(c == ' ')//space
						{
							// A space with a glyph draws nothing and does not move the pen; it
							// only breaks the line if the pen is already past the box. Like '\n'
							// and '<', it ends the current word.
							if(pointerX > boxSize.x) 
							{
								pointerX = offsetX;  
								pointerY-=lineHeight; 
								processLetters.Add(lettersInLine);
								lettersInLine = new List<LetterInfo>();
							}
						}
						else if(c == '\n')//new line
						{
							pointerX = offsetX;  
							pointerY-=lineHeight; 
							processLetters.Add(lettersInLine);
							lettersInLine = new List<LetterInfo>();
						}
						else if(c=='<')//color markup <
						{
							markup = true;
						}
						
						wordLetters.Clear();
					}
				}
				else///markup colors
				{
					// In markup mode, characters up to '>' are collected in tagText and never
					// drawn.
					if(c != '>')
					{
						tagText.Append(c);
					}
					else
					{
						//>
						if(tagText.ToString().StartsWith("/"))
						{
							//if color is close
							if(tagText.ToString() == "/color")
							{
								markup = false;
								colorMarkup = false;
								// Color.clear is the value CreateVerticles treats as having no tag
								// color.
								color = Color.clear;
								tagText = new StringBuilder();
							}
							else
							{
								Debug.Log("<color=yellow><b>BMFont Debug: </b></color><color=red><b>Error in Text markup!</b></color>");
								markup = false;
								tagText = new StringBuilder();
							}
						}
						else
						{
							// For "<color=ff8000>", tagText is "color=ff8000", which splits into
							// "color" and "ff8000" and parses as the hex value 0xFF8000.
							string[] splitMarkup = tagText.ToString().Split('=');
							int hexColor;
							
							if(splitMarkup[0] == "color" && splitMarkup.Length > 1 && int.TryParse(splitMarkup[1], System.Globalization.NumberStyles.HexNumber, null, out hexColor))
							{
								color = HexToRGB(hexColor);
								colorMarkup = true;
								markup = false;							
								tagText = new StringBuilder();
							}
							else
							{
								// Any other tag, or a colour that is not hex digits, is dropped.
								Debug.Log("<color=yellow><b>BMFont Debug: </b></color><color=red><b>Error in Text markup!</b></color>");
								markup = false;
								tagText = new StringBuilder();
							}
						}
					}
				}
			}
			else
			{
				Debug.Log("<color=yellow><b>BMFont Debug: </b></color><color=red><b>Too many lines of text or too long word!</b></color>");
			}
		}
		// The last line is added even when it is empty.
		processLetters.Add(lettersInLine);
		
		// Removing empty lines lets the alignment code index each line's first and last letter.
		// Top and Down rebuild offsetY from the remaining line index, so blank lines close up
		// there, while Middle keeps the pen's Y.
		List<List<LetterInfo>> removeEmpty = new List<List<LetterInfo>>();
		for (int i=0 ; i<processLetters.Count ; ++i)
		{
			if(processLetters[i].Count == 0)
				removeEmpty.Add(processLetters[i]);
		}
		for(int i=0 ; i<removeEmpty.Count ; ++i)
		{
			processLetters.Remove(removeEmpty[i]);	
		}
		
		int lineCount = processLetters.Count;
		if(lineCount == 0)
			return totalLetters;
		
		// Top uses the largest charOffsetY of the first line; Down uses the tallest glyph and the
		// largest charOffsetY of the last line.
		float charOffsetYUp = 0.0f;
		float charOffsetYDown = 0.0f;
		float sizeYUp = 0.0f;
		float sizeYDown = 0.0f;
		
		foreach(LetterInfo loop in processLetters[0])
		{
			if(loop.charOffsetY > charOffsetYUp)
			{
				charOffsetYUp = loop.charOffsetY;
			}
		}
		
		foreach(LetterInfo loop in processLetters[lineCount-1])
		{
			if(loop.size.y > sizeYDown)
			{
				sizeYDown = loop.size.y;
			}
			
			if(loop.charOffsetY > charOffsetYDown)
			{
				charOffsetYDown = loop.charOffsetY;
			}
		}
		
		
		for(int i=0 ;i<lineCount; ++i)
		{
			int lenght = processLetters[i].Count;
			
			//x
			float offsetFirst = processLetters[i][0].offsetX;
			float offsetLast = processLetters[i][lenght-1].offsetX;
			float sizeFirst = processLetters[i][0].size.x;
			float sizeLast = processLetters[i][lenght-1].size.x;
			float charOffsetXFirst = processLetters[i][0].charOffsetX;
			float charOffsetXLast = processLetters[i][lenght-1].charOffsetX;
			
			// Measured between the first and last pen positions without glyph widths: five letters
			// 0.5 apart give 2.0.
			float lineWidth = Mathf.Abs(offsetLast - offsetFirst);
			
			foreach(LetterInfo loop in processLetters[i])
			{
				//x
				switch(textH)
				{
				case TextH.Left:
					// Moves the line from the center of the box, where the pen started, toward its
					// left edge.
					loop.offsetX -= (boxSize.x/2) - ((sizeFirst - charOffsetXFirst)*scale);
					break;
				case TextH.Center:
					// Moves the first and last pen positions to either side of the center.
					loop.offsetX -= (lineWidth/2);
					break;
				case TextH.Right:
					loop.offsetX += (boxSize.x/2)-(lineWidth + ((sizeLast + charOffsetXLast)*scale));
					break;
				}
				
				//y
				switch(textV)
				{
				case TextV.Top:
					// Every letter of line i gets the same Y, set from the top edge and dropped by
					// i line heights.
					loop.offsetY = (boxSize.y/2) - ((lineHeight + charOffsetYUp*2)*scale);
					loop.offsetY -= lineHeight*i;
					break;
				case TextV.Down:
					// The charOffsetYDown terms cancel, so this is -(boxSize.y/2) +
					// sizeYDown*scale, and earlier lines are stacked above it.
					loop.offsetY = -(boxSize.y/2) + (sizeYDown - charOffsetYDown)*scale + charOffsetYDown*scale;
					loop.offsetY += (lineHeight)*((lineCount-1) - i);
					break;
				case TextV.Middle:
					// Three lines of height 1 have pen Ys 0, -1 and -2; adding 1.5 - 0.5 = 1 moves
					// them to 1, 0 and -1, centered on the object.
					float totalHeight = lineCount*lineHeight;
					loop.offsetY += (totalHeight/2) - (lineHeight/2);
					break;
				}
				
			}
		}	
		
		return totalLetters;
	}
	
	//
	//	CreateUVs
	//---
	//	Creates a Vector2[] for the mesh UVs.
	//	Uses the Letterinfo UVs.
	//	/return Vector2[] with UVs
	//
	
	private Vector2[] CreateUVs(List<LetterInfo> letters)
	{
		List<Vector2> newUVs = new List<Vector2>();
		
		foreach(LetterInfo loop in letters)
		{
			// The four UVs come in the same corner order as the vertices from CreateVerticles
			// (bottom-left, bottom-right, top-right, top-left), so UV 4k+n belongs to vertex 4k+n.
			for(int i=0 ; i<loop.UVs.Length; ++i)
			{
				newUVs.Add(loop.UVs[i]);
			}
		}
		
		return newUVs.ToArray();
	}
	
	//
	//	CreateVerticles
	//---
	//	Creates a Vector3[] for the mesh vertices.
	//	Uses the processed LetterInfo to place all 
	//	vertices.
	//	/return Vector3[] with vertices
	//
	
	private Vector3[] CreateVerticles(List<LetterInfo> letters, float scale, float line)
	{
		Vector3[] corners;
		float lineScale = line*scale;
		
		List<Vector3> newVertices = new List<Vector3>();
		vertsMarked.Clear();

		// Counts vertices over all letters, so it equals each vertex's index in the returned
		// array.
		int i = 0; //used to store vert's index per letter
		for(int letterIndex = 0; letterIndex < letters.Count; ++letterIndex)
		{
			float charOffsetXScaled = letters[letterIndex].charOffsetX * scale;
			float charOffsetYScaled = letters[letterIndex].charOffsetY * scale;

			float sizeScaleX = letters[letterIndex].size.x*scale;
			float sizeScaleY = letters[letterIndex].size.y*scale;


			// The corners are plus and minus the scaled size, so a quad is twice that size on each
			// axis: width 20 at scale 0.005 makes a 0.2-unit quad.
			corners = new Vector3[]{
				new Vector3(-sizeScaleX, -sizeScaleY, 0.01f),
				new Vector3(sizeScaleX, -sizeScaleY, 0.01f),
				new Vector3(sizeScaleX, sizeScaleY, 0.01f),
				new Vector3(-sizeScaleX, sizeScaleY, 0.01f)};
			Vector3 offset = new Vector3(letters[letterIndex].offsetX, letters[letterIndex].offsetY, 0);
			offset.x += charOffsetXScaled;
			
			float offsetOfset = charOffsetYScaled * 2.0f;
			
			// The quad is raised by the scaled line height less its scaled half-height, plus twice
			// the scaled Y offset.
			offset.y += ((lineScale - sizeScaleY) + offsetOfset);
			
			Vector3[] quadVertices = new Vector3[4];
			
			for (int v = 0; v < 4; ++v) 
			{
				quadVertices[v] = corners[v] + offset;
				newVertices.Add(quadVertices[v]);
				
				// The four vertex indices of each letter whose color is not Color.clear are
				// recorded for SetColor.
				if(letters[letterIndex].color != Color.clear)
				{
					vertsMarked.Add(i, letters[letterIndex].color);
				}
				
				i++;
			}
		}
		
		return newVertices.ToArray();
	}
	
	//
	//	CreateTriangles
	//---
	//	Creates a List<int>[] for the Mesh triangles.
	//	Uses the processed LetterInfo to ID them at submeshes level.
	//	/return List<int>[] with the Submesh IDs
	//
	
	private List<int>[] CreateTriangles(int size, List<LetterInfo> letterInfo)
	{
		// Two triangles per quad use corners 2-1-0 and 3-2-0, which run clockwise with x right and
		// y up; Unity treats that as front-facing for a camera looking along +z.
		int[] baseTexCoord = new int[]{2, 1, 0, 3, 2, 0};
		
		// Each material has its own index list, and a glyph's quad goes into the list for its
		// atlas, so atlas must be below FontMaterialsData.Length.
		List<int>[] newTriangles = new List<int>[FontMaterialsData.Length];
		
		for(int i=0 ; i<newTriangles.Length ; ++i)
		{
			newTriangles[i] = new List<int>();
		}
		
		int firstVertex = 0;
		int letterNow = 0;
		
		// The quad index and letter index move together, so size has to equal letterInfo.Count.
		for(int quad = 0; quad < size; ++quad)
		{
			int atlas = letterInfo[letterNow].atlas;
			
			firstVertex=(4*quad);
			
			newTriangles[atlas].Add(firstVertex+baseTexCoord[0]);
			newTriangles[atlas].Add(firstVertex+baseTexCoord[1]);
			newTriangles[atlas].Add(firstVertex+baseTexCoord[2]);
			newTriangles[atlas].Add(firstVertex+baseTexCoord[3]);
			newTriangles[atlas].Add(firstVertex+baseTexCoord[4]);
			newTriangles[atlas].Add(firstVertex+baseTexCoord[5]);
			
			letterNow++;
		}
		
		return newTriangles;
	}
	
	/// <summary>
	/// Vertices get the base color, but tag-colored ones keep the tag's RGB and take only the base
	/// alpha; TextColor therefore fades all text but tints only untagged letters.
	/// </summary>
	private Color[] SetColor(Color color, int verticesCount)
	{
		Color[] colors = new Color[verticesCount];
		
		for(int i=0 ; i<verticesCount ; ++i)
		{
			colors[i] = color;
			
			if(vertsMarked.ContainsKey(i))
			{
				colors[i] = vertsMarked[i];
				colors[i].a = color.a;
			}
		}
		
		return colors;
	}
	
	private Mesh CreateMesh(Vector3[] vertices, Vector2[] uv, List<int>[] triangles, Color[] colors)
	{
		// The new mesh is also stored in the mesh field, which ColorFont and the next ShowFont
		// use.
		mesh = new Mesh();
		mesh.name = "Glyphs";
		
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.uv = uv;
		
		// subMeshCount is set before SetTriangles so each atlas index is a valid submesh.
		mesh.subMeshCount = FontMaterialsData.Length;
		
		for(int sub = 0; sub < FontMaterialsData.Length; ++sub)
		{
			mesh.SetTriangles(triangles[sub].ToArray(),sub);
		}
			
		return mesh;
	}
	//
	//	CheckIfSpecialChar
	//---
	//	Checks if the char is " " or a new line.
	//	/return bool
	//
	
	private bool CheckIfSpecialChar(char c)
	{
		// These characters never draw a glyph, even when the font defines one; GetLettersInfo
		// handles them as layout or markup.
		if(c == ' ')
			return true;
		else if(c == '\n')
			return true;
		else if(c == '<')
			return true;
		else
		return false;
	}
	
	//
	//	ParseFontData
	//---
	//	Gets all data from the XML that has been imported
	//	and places it on temp Lists.
	//	The data is then converted into a LetterInfo and
	//	placed on a Dictionary.
	//

	//char, atlasID, UVY, UVX, LenghtX, LenghtY, xOfset, yOfset
	private void ParseFontData()
	{
		// The lists are read in step: the i-th char element takes the i-th glyph's atlas, UVs,
		// size and offsets, so the XML must list them in matching order with at least as many
		// glyphs as chars.
		List<int> atlasIndexList = new List<int>();
		List<char> charList = new List<char>();
		List<Vector2[]> uvsList = new List<Vector2[]>();
		List<float> xOfsetList = new List<float>();
		List<float> yOfsetList = new List<float>();
		List<Vector2> sizeVector = new List<Vector2>();
		
		using (XmlReader reader = XmlReader.Create(new StringReader(GlyphsData.text)))
		{ 
			int fontHeight=0;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element && reader.Name == "font" && reader.HasAttributes) 
				{
					
					// height becomes FontSize, which sets the scale; padding widens every glyph's
					// UV rectangle and size.
					FontSize = int.Parse(reader.GetAttribute("height"));
					FontSpace = int.Parse(reader.GetAttribute("space"));
					FontPadding = int.Parse(reader.GetAttribute("padding"));
				}
				if (reader.NodeType == XmlNodeType.Element && reader.Name == "glyph" && reader.HasAttributes) 
				{ 
					int glyphAtlas = int.Parse(reader.GetAttribute("t"));
					atlasIndexList.Add(glyphAtlas);
					
					// The glyph's "t" value picks a material, and that atlas's pixel size turns
					// pixel coordinates into UVs from 0 to 1.
					float texHeight = FontMaterialsData[glyphAtlas].mainTexture.height;
					float texWidth = FontMaterialsData[glyphAtlas].mainTexture.width;
					
					
					float letterX = int.Parse(reader.GetAttribute("w"));
					
					// Pixel Y from the top becomes UV from the bottom: with texHeight 512, uly 10,
					// dry 40 and padding 2, V runs from 470/512 to 502/512.
					float UVY = texHeight -((int.Parse(reader.GetAttribute("dry")) + (FontPadding)) );
					float UVY2 = texHeight - ((int.Parse(reader.GetAttribute("uly"))));
					
					float UVX = (int.Parse(reader.GetAttribute("ulx")));
					float UVX2 = (int.Parse(reader.GetAttribute("drx"))+ (FontPadding));
					
					Vector2[] uvxy = new Vector2[]{
						new Vector2(UVX / texWidth, UVY / texHeight),
						new Vector2(UVX2 / texWidth, UVY / texHeight),
						new Vector2(UVX2 / texWidth, UVY2 / texHeight),
						new Vector2((UVX) / texWidth, UVY2 / texHeight)};
					
					// This works out to dry - uly + pad, with integer halving: with the numbers
					// above it is 41 - 9 = 32, and padding 3 adds only 2.
					float letterY = ((int.Parse(reader.GetAttribute("dry")) + (FontPadding / 2)) - (int.Parse(reader.GetAttribute("uly")) - (FontPadding / 2)));
					
					sizeVector.Add(new Vector2(letterX + (FontPadding) , letterY));
					
					uvsList.Add(uvxy);
					
					// fontHeight ends as the largest letterY over all glyphs.
					if(fontHeight < ((int.Parse(reader.GetAttribute("dry")) + (FontPadding / 2)) - (int.Parse(reader.GetAttribute("uly")) - (FontPadding / 2))))
					{
						fontHeight = (((int.Parse(reader.GetAttribute("dry")) + (FontPadding / 2)) - (int.Parse(reader.GetAttribute("uly")) - (FontPadding / 2))));
					}
					
					//x and y offset
					xOfsetList.Add(int.Parse(reader.GetAttribute("x")));
					yOfsetList.Add(int.Parse(reader.GetAttribute("y")));
				}
				
				if (reader.NodeType == XmlNodeType.Element && reader.Name == "char" && reader.HasAttributes)
				{
					// char.Parse throws a FormatException unless the utf8 value is exactly one
					// character.
					charList.Add(char.Parse(reader.GetAttribute("utf8")));
				}
			}

			//process data
			scale = 1.0f / (FontSize / (FontPixelSize / (100f)));
			// With fontHeight 32, LineSpace 10 and scale 0.005, lineHeight is 32 * 10 * 0.005 *
			// 0.1 = 0.16 units.
			lineHeight = (fontHeight)*(LineSpace*scale*0.1f);
			
			for(int i=0 ;i<charList.Count; ++i)
			{
				// Dictionary.Add throws if the XML lists the same character twice.
				lettersDictionary.Add(charList[i], new LetterInfo(atlasIndexList[i], uvsList[i], sizeVector[i], xOfsetList[i], yOfsetList[i]));
			}
		}
	}
	
	
	/// <summary>
	/// Splits 0xRRGGBB into bytes with the masks 0xFF0000, 0xFF00 and 0xFF and divides each by 255,
	/// with alpha fixed at 1: 0xFF8000 gives (1, 0.502, 0, 1).
	/// </summary>
	private Color HexToRGB(int pColor) {
		Color mColor;
		mColor.r = (((pColor & 16711680) >> 16) / 255F);
		mColor.g = (((pColor & 65280) >> 8) / 255F);
		mColor.b = (((pColor & 255)) / 255F);
		mColor.a = 1;
		
		return mColor;
	}
}
