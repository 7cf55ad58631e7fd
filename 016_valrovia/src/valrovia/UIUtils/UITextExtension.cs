using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.UIUtils
{

	/// <summary>
	/// Extension class to the UnityEngine.UI.Text class, to handle correctly multilines.
	/// </summary>
	public static class UITextExtension
	{
		/// <summary>
		/// Gets the subtext local rect.
		/// </summary>
		/// <returns>The subtext local rect.</returns>
		/// <param name="source">Source.</param>
		/// <param name="charStartIndex">Char start index.</param>
		/// <param name="charEndIndex">Char end index.</param>
		public static Rect GetSubTextLocalRect(this Text source, int charStartIndex, int charEndIndex)
		{
			var output = new Rect();

			string text = source.text;
			if (!string.IsNullOrEmpty(text))
			{
                // Generate the Text geometry into a TextGenerator
                var textGenerator = new TextGenerator(text.Length);
				var size = source.rectTransform.rect.size;
				textGenerator.Populate(text, source.GetGenerationSettings(size));

				// Offset the start and end index of the substring by checking how many characters
				// without a representative glyph are in front of the substring
				int length = text.Length;
				// Clamping keeps both offsets inside the text; each character with no glyph before
				// the start (or up to the end, for the end) then shifts the offset back one quad.
				var charStartOffset = Mathf.Clamp(charStartIndex, 0, text.Length - 1);
				var charEndOffset = Mathf.Clamp(charEndIndex, 0, text.Length - 1);
				for (int i = 0; i < length; i++)
				{
					if (!CharHasARepresentation(text[i]))
					{
						if (i < charStartIndex)
							--charStartOffset;

						// Only hidden characters up to the end index are subtracted from the end
						// offset.
						if (i <= charEndIndex)
							--charEndOffset;
					}
				}

				// Find the index of the first vertex of the first character of the first line of the substring,
				// and the last vertex of the last character of the last line of the substring.
				// (remember 4 vertices per character !)
				int startIndex = charStartOffset * 4;
				// Each glyph owns 4 vertices, so the end is exclusive: offset 2 covers vertices 8
				// to 11 and ends at 12.
				int endIndex = charEndOffset * 4 + 4;

				// Check we are in the generated vertices limits
				if (startIndex < textGenerator.verts.Count && textGenerator.verts.Count >= endIndex)
				{
					// Iterate on the temporary vertices to compute the resulting rectangle
					var min = (Vector2)textGenerator.verts[startIndex].position;
					var max = (Vector2)textGenerator.verts[startIndex].position;
					for (int i = startIndex; i < endIndex; i++)
					{
						Vector3 pos = textGenerator.verts[i].position;
						min.x = Mathf.Min(min.x, pos.x);
						min.y = Mathf.Min(min.y, pos.y);
						max.x = Mathf.Max(max.x, pos.x);
						max.y = Mathf.Max(max.y, pos.y);
					}
					// Vertices come out in canvas pixels; dividing by the scale factor gives local
					// units, e.g. 200 at scale 2 becomes 100.
					min /= source.canvas.scaleFactor;
					max /= source.canvas.scaleFactor;

					output.min = min;
					output.max = max;
				}
			}
			// An empty text or an out-of-range index gives a zero-sized rect at the origin.
			return output;
		}

        /// <summary>
        /// Gets the vertices.
        /// </summary>
        /// <returns>The vertices.</returns>
        /// <param name="source">Source.</param>
        static IList<UIVertex> GetVertices(Text source)
        {
            string text = source.text;

            var textGenerator = new TextGenerator(text.Length);
            var size = source.rectTransform.rect.size;
            textGenerator.Populate(text, source.GetGenerationSettings(size));
            return textGenerator.verts;
        }

		/*
		
		Analyse of the text is a way to know where a character is placed. 
		First of all, there is no interface to know if a character is placed on 
		a second line characters has no representation rendered (not visible anyone).
		There are just an offset missing of x characters.
		
		So basically analyse will return a rect of each character.
		
		*/
		public class UITextAnalyse
		{
			/// <summary>
			/// One entry per character of the text, visible or not, kept index-aligned with
			/// lineNumbers.
			/// </summary>
			public List<Rect> rects;
			public List<int> lineNumbers;
			public float minimumX = 1000;
			public Vector2 meanCharSize = Vector2.zero;

			public class SpaceSequence
			{
				public int nbSpace;
				public int nbTab;
				public float startX;
				public float endX;
				public float minY;
				public float maxY;
			}
			
			/// <summary>
			/// Scratch state shared by CountSpaces, ComputeCorners, ComputeMinMaxY and
			/// FillNonVisibleRect for the run being processed.
			/// </summary>
			SpaceSequence space = new SpaceSequence();

			public void MultiplyByScale(float scaleFactor)
			{
				minimumX *= scaleFactor;
				meanCharSize *= scaleFactor;
				for (int i = 0; i < rects.Count; i++)
				{
					Rect r = rects[i];
					r.x *= scaleFactor;
					r.y *= scaleFactor;
					r.width *= scaleFactor;
					r.height *= scaleFactor;
					rects[i] = r;
				}
			}
			
			public int FindNextNonVisibleCharacter(int start, string text)
			{
				for (int i = start; i < text.Length; i++)
				{
					if (!UITextExtension.CharHasARepresentation(text[i]))
					{
						return i;
					}
				}
				// Returns -1 when no hidden character remains, which ends the loop in
				// CompleteWithInvisibleCharacters.
				return -1;
			}

			public int FindNextVisibleCharacterOrLineChange(int start, string text)
			{
				var line = lineNumbers[start];
				for (int i = start; i < text.Length; i++)
				{
					if (UITextExtension.CharHasARepresentation(text[i]) || lineNumbers[i] != line)
					{
						return i;
					}
				}
				// Returns text.Length when the run reaches the end, so the caller's end becomes
				// the last index.
				return text.Length;
			}
			
			public void CountSpaces(int start, int end, string text)
			{
				space.nbSpace = 0;
				space.nbTab = 0;
				for (int i = start; i <= end; i++)
				{
					if (text[i] == ' ')
					{
						space.nbSpace++;
					}
					if (text[i] == '\t')
					{
						space.nbTab++;
					}
				}
			}
			
			/// <summary>
			/// Computes the vertical extent of the visible characters of the given line.
			/// </summary>
			/// <param name='lineNumber'>
			/// Line number.
			/// </param>
			/// <param name='text'>
			/// Text.
			/// </param>
			public void ComputeMinMaxY(int lineNumber, string text)
			{
				// 10000 marks "no visible glyph on this line"; the check below relies on it
				// staying unchanged.
				float minY = 10000;
				float maxY = -10000;
				int nbLine = 0;
				for (int i = 0; i < lineNumbers.Count; i++)
				{
					if (lineNumbers[i] > nbLine)
					{
						nbLine = lineNumbers[i];
					}
				}
				for (int i = 0; i < text.Length; i++)
				{
					if (lineNumbers[i] == lineNumber)
					{
						if (UITextExtension.CharHasARepresentation(text[i]))
						{
							if (rects[i].y < minY)
							{
								minY = rects[i].y;
							}
						}
						
						if (UITextExtension.CharHasARepresentation(text[i]))
						if (rects[i].y + rects[i].height > maxY)
						{
							maxY = rects[i].y + rects[i].height;
						}
					}
				}
				// A line with no visible glyph borrows the next line's extent (recursing), or when
				// past the last line reuses the previous extent.
				if (minY == 10000)
				{
					if (lineNumber > nbLine)
					{
						minY = space.minY + meanCharSize.y * 2;
						maxY = space.maxY + meanCharSize.y * 2;
						return;
					}
					else
					{
						ComputeMinMaxY(lineNumber + 1, text);
						minY = space.minY + meanCharSize.y * 2;
						maxY = space.maxY + meanCharSize.y * 2;
					}
				}
				space.minY = minY;
				space.maxY = maxY;
			}
			
			public void ComputeCorners(int start, int end, string text)
			{
				// Reset before ComputeMinMaxY so stale extents from an earlier run are not reused.
				space.minY = space.maxY = -1;
				if (start == 0 ||
				    lineNumbers[start] != lineNumbers[start - 1])
				{
					space.startX = minimumX;
				}
				else
				{
					space.startX = rects[start - 1].x + rects[start - 1].width;
				}
				if (end + 1 < text.Length &&
				     UITextExtension.CharHasARepresentation(text[end + 1]) && 
				    lineNumbers[end] == lineNumbers[end + 1])
				{
					space.endX = rects[end + 1].x;
				}
				else
				{
					// A tab counts as four spaces, each space one mean character width.
					space.endX = space.startX + (space.nbTab * 4 + space.nbSpace) * meanCharSize.x;
				}
				ComputeMinMaxY(lineNumbers[start], text);
			}
			
			public void FillNonVisibleRect(int start, int end, string text)
			{
				float delta = space.endX - space.startX;
				// Tabs weigh 4 units; with 1 tab and 2 spaces over 60 units, each space is 10 wide
				// and the tab 40.
				int widthUnit = space.nbSpace + space.nbTab * 4;
				int indexUnit = 0;
				for (int i = start ; i <= end; i++)
				{
					Rect r = new Rect();
					if (widthUnit > 0)
					{
						r.x = space.startX + delta * indexUnit / widthUnit;
					}
					else
					{
						r.x = space.startX;
					}
					switch (text[i])
					{
					case ' ':
						r.width = delta / widthUnit;
						++indexUnit;
						break;
					case '\t':
						r.width = delta * 4.0f / widthUnit;
						indexUnit += 4;
						break;
					case '\r':
						r.width = 0;
						break;
					case '\n':
						// A newline rect is made very wide so a touch anywhere to its right on
						// that line lands on it.
						r.width = 10000;
						break;
					}
					r.y = space.minY;
					r.height = space.maxY - space.minY;
					rects[i] = r;
				}
			}
			
			public void ExtendEndOfLineRects()
			{
				int count = rects.Count - 1;
				for (int i = 0; i < count ; ++i)
				{
					if (lineNumbers[i] != lineNumbers[i+1])
					{
						Rect r = rects[i];
						r.width = 10000;
						rects[i] = r;
					}
				}
			}
		}

		public static int FindCharacterTouched(this Text source, Vector3 position)
		{
			var analyse = AnalyseOfText(source);
			int nbChar = source.text.Length;
			for (int i = 0; i < nbChar; ++i)
			{
				// A character is only chosen once the touch is left of its midpoint, so touching
				// its right half selects the next index.
				if (position.x <= analyse.rects[i].x + analyse.rects[i].width * 0.5f) // Start at half of the element
				if (position.y >= analyse.rects[i].y)
				{
					return i;
				}
			}
			// Returns the text length when the touch lies after every character.
			return nbChar;
		}
		
		public static Vector2 GetPositionBeforeCharacter(this Text source, int whichChar)
		{
			var analyse = AnalyseOfText(source);
			if (whichChar < 0 || whichChar >= analyse.rects.Count)
			{
				// An out-of-range index falls back to the last character.
				whichChar = analyse.rects.Count - 1;
			}
			Vector2 center = new Vector2()
			{
				x = analyse.rects[whichChar].x,
				y = analyse.rects[whichChar].y + analyse.rects[whichChar].height * 0.5f
			};
			return center;
		}

        /// <summary>
        /// No guarantee about the timing of the content update. Since Unity 5.6.2, Text.text is
        /// completely synchronous to the Canvas Renderer.
        /// </summary>
        /// <returns>The of text.</returns>
        /// <param name="source">Source.</param>
		private static UITextAnalyse AnalyseOfText(Text source)
		{
			string initText = source.text;
			// The appended glyph changes the text so the generator rebuilds; it is removed again
			// afterwards.
			source.text += "l"; // force the Generator of Text to create a new analysis
			UITextAnalyse analyse = AnalyseOfVisibleCharacters(source);
			CompleteWithInvisibleCharacters(analyse, source);
			source.text = initText;
			return analyse;
		}
		
		private static UITextAnalyse AnalyseOfVisibleCharacters(Text source)
		{
			UITextAnalyse textAnalyse = new UITextAnalyse();
			
			IList<UIVertex> vertices = GetVertices(source);
			
			int nbChar = source.text.Length;
			textAnalyse.rects = new List<Rect>(nbChar+1);
			textAnalyse.lineNumbers = new List<int>(nbChar+1);
			
			textAnalyse.minimumX = 1000f;
			textAnalyse.meanCharSize = Vector2.zero;
			int indexVertices = 0;
			int lineNumber = 0;
			float previousX = -1000;
			bool newlineSinceGlyph = false;
			for (int i = 0; i < nbChar; ++i)
			{
				if (UITextExtension.CharHasARepresentation(source.text[i]))
				{
					textAnalyse.rects.Add(UITextExtension.RectFromVertices(vertices[indexVertices*4+1],vertices[indexVertices*4+3]));
					float x = vertices[indexVertices*4].position.x;
					textAnalyse.minimumX = Mathf.Min(textAnalyse.minimumX, x);
					// A glyph starting left of the previous one means the line wrapped; explicit
					// newlines are counted separately below.
					if (x < previousX && i > 1 && !newlineSinceGlyph) // Nouvelle ligne !
					{
						++lineNumber;
					}
					newlineSinceGlyph = false;
				
					previousX = x;
					// Vertex 1 minus vertex 3 per glyph; summed here and divided by the glyph
					// count below.
					textAnalyse.meanCharSize.x += vertices[indexVertices*4+1].position.x - vertices[indexVertices*4+3].position.x;
					textAnalyse.meanCharSize.y += vertices[indexVertices*4+1].position.y - vertices[indexVertices*4+3].position.y;
					++(indexVertices);
				}
				else
				{
					textAnalyse.rects.Add(new Rect(0,0,0,0));
				}
				textAnalyse.lineNumbers.Add(lineNumber);
				if (source.text[i] == '\n')
				{
					++lineNumber;
					newlineSinceGlyph = true;
				}
			}
			// With no visible glyph indexVertices is 0, so the mean becomes NaN or infinite.
			textAnalyse.meanCharSize.x /= indexVertices;
			textAnalyse.meanCharSize.y /= indexVertices;
			textAnalyse.MultiplyByScale(1.0f / source.canvas.scaleFactor);
			return textAnalyse;
		}
		
		private static void CompleteWithInvisibleCharacters(UITextAnalyse analyse, Text source)
		{
			int start = 0;
			int end = -1;
			// Walks each run of hidden characters, stopping at a visible glyph or a line change,
			// and gives each run rects.
			while ((start = analyse.FindNextNonVisibleCharacter(end + 1, source.text)) >= 0)
			{
				end = analyse.FindNextVisibleCharacterOrLineChange(start, source.text) - 1;
				analyse.CountSpaces(start, end, source.text);
				analyse.ComputeCorners(start, end, source.text);
				analyse.FillNonVisibleRect(start, end, source.text);
			}
			// Runs after filling so the last character of every line, visible or not, extends to
			// the right.
			analyse.ExtendEndOfLineRects();
		}


		/// <summary>
		/// Indicate if a character should be included in text native generation of sub text rect
		/// </summary>
		/// <returns><c>true</c>, if char should be included in text native injection, <c>false</c> otherwise.</returns>
		/// <param name="c">C.</param>
		private static bool CharHasARepresentation(char c)
		{
			return c != ' ' && 
				c != '\t' && 
					c != '\n' && 
					c != '\r';
		}

		/// <summary>
		/// Create a rect from vertices (2 values).
		/// </summary>
		/// <returns>The from vertices.</returns>
		/// <param name="v1">V1.</param>
		/// <param name="v2">V2.</param>
		private static Rect RectFromVertices(UIVertex v1, UIVertex v2)
		{
			return new Rect(Mathf.Min(v1.position.x, v2.position.x),
				Mathf.Min(v1.position.y, v2.position.y),
				Mathf.Abs(v2.position.x - v1.position.x),
				Mathf.Abs(v2.position.y - v1.position.y));
		}
		


	}
}
