/*
 * Holds a bitmap font's glyph and kerning tables and lays text out as textured quads. BuildString
 * places one run of characters, moving a pen by each glyph's advance plus spacing and the pair
 * kerning. BuildHtml parses a small HTML subset and walks it with ParseHtmlNode, which lays out
 * each space-separated word through BuildString, wraps at lineWidth and calls ApplyAlign on
 * finished lines. Layout state travels in one ParseArgs. The colors, alignments and paragraph
 * flags of enclosing elements are saved on stacks held by the font instance, pushed on entering an
 * element and popped on leaving it.
 */
using System;
using System.Collections.Generic;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Resources
{
    public class ResourceBmFont : Resource
    {
        public ResourceBmFont()
        {
                
        }

        public ResourceBmFont(string name) : base(name)
        {
        }

        /// <summary>
        /// Keyed by UTF-16 code unit; a char converts to ushort for lookup.
        /// </summary>
        public Dictionary<ushort, ResourceBmFontGlyph> CharToGlyph = new Dictionary<ushort, ResourceBmFontGlyph>();
        public Dictionary<uint, int> Kerning = new Dictionary<uint, int>();

        public void ClearKerning()
        {
            Kerning.Clear();
        }

        /// <summary>
        /// Checks the font itself through the base lookup, then the ResourceFile of each glyph
        /// texture, returning the first match.
        /// </summary>
        public override Resource FindResourceByFileName(string id)
        {
            var resource = base.FindResourceByFileName(id);
            if (resource != null)
                return resource;
            foreach (var glyph in CharToGlyph)
            {
                if (glyph.Value.Texture.ResourceFile == id) return glyph.Value.Texture;
            }
            return null;
        }

        /// <summary>
        /// A missing character returns the shared Empty glyph, whose null Texture makes BuildString
        /// skip it without moving the pen.
        /// </summary>
        public ResourceBmFontGlyph GetGlyph(char value)
        {
            if (CharToGlyph.ContainsKey(value)) return CharToGlyph[value];
            return ResourceBmFontGlyph.Empty;
        }

        /// <summary>
        /// Puts first in the high 16 bits and second in the low 16: 'A' (65) then 'V' (86) gives 65
        /// * 65536 + 86 = 4259926, so (V, A) is a separate entry.
        /// </summary>
        public uint GetKerningIndex(char first, char second)
        {
            return ((uint) first << 16) + second;
        }

        /// <summary>
        /// Overwrites an existing pair; pairs never set read back as 0 in GetKerning.
        /// </summary>
        public void SetKerning(char first, char second, int value)
        {
            var index = GetKerningIndex(first, second);
            if (!Kerning.ContainsKey(index)) Kerning.Add(index, value);
            else Kerning[index] = value;
        }

        public int GetKerning(char first, char second)
        {
            var index = GetKerningIndex(first, second);
            if (!Kerning.ContainsKey(index)) return 0;
            return Kerning[index];
        }

        /// <summary>
        /// Quads sit on a baseline at y = 0 with y decreasing downward: each starts at pen x +
        /// OffsetX, -OffsetY and spans FrameSizeX right and FrameSizeY down. Every quad is tested
        /// into result.Bounds, whose size callers use as the width of the run.
        /// </summary>
        public FontString BuildString(string s, float spacing)
        {
            var x = 0;

            var result = new FontString();
            var chars = new List<FontStringChar>();
            for (var index = 0; index < s.Length; index++)
            {
                var charCode = s[index];
                var glyph = GetGlyph(charCode);
                if (glyph.Texture != null)
                {
                    var fontStringChar = new FontStringChar
                    {
                        Image = glyph.Texture,
                        PositionVertices =
                            Bounds.CreateVertices(x + glyph.OffsetX, -glyph.OffsetY, glyph.FrameSizeX,
                                -glyph.FrameSizeY),
                        TextureVertices = Bounds.CreateVertices(glyph.PositionX + (0) / glyph.Texture.SourceWidth,
                            glyph.PositionY + (0) / glyph.Texture.SourceHeight, (glyph.SizeX - (0) / glyph.Texture.SourceWidth),
                            (glyph.SizeY - (0) / glyph.Texture.SourceHeight)),
                        Indexes = Bounds.CreateTrianglesIndexes()
                    };

                    result.Bounds.Test(fontStringChar.PositionVertices);

                    chars.Add(fontStringChar);
                    // Truncated to whole pixels: Advance 10.6 with spacing 0.5 moves the pen 11.
                    x += (int)(glyph.Advance + spacing);

                    // Kerning uses the next character even when that character has no glyph; the
                    // last character gets none.
                    if (index != s.Length - 1)
                    {
                        var kerning = GetKerning(charCode, s[index + 1]);
                        x += kerning;
                    }
                }
            }
            foreach (var character in chars) result.Chars.Add(character);
            return result;
        }

        /// <summary>
        /// Shifts the characters of the current line, from linestartCharIndex to the end of
        /// e.chars, in place. With lineWidth 200 and cursor x 150, Right moves each quad 50 and
        /// Center 25, while Left moves nothing; Justify spreads the 50 so that 5 characters shift
        /// 0, 10, 20, 30, 40.
        /// </summary>
        public void ApplyAlign(int linestartCharIndex, ParseArgs e)
        {
            var offsetX = 0f;
            var addWidth = 0f;

            switch (e.align)
            {
                case TextAlign.Right:
                    offsetX = e.lineWidth - e.cursorPosition.x;
                    break;
                case TextAlign.Center:
                    offsetX = ((e.lineWidth - e.cursorPosition.x) / 2.0f);
                    break;
                case TextAlign.Justify:
                    addWidth = ((e.lineWidth - e.cursorPosition.x) / (e.chars.Count-linestartCharIndex));
                    break;
            }

            for (var i = linestartCharIndex; i < e.chars.Count; i++)
            {
                var lineChar = e.chars[i];
                for (var k = 0; k < lineChar.PositionVertices.Length; k++)
                {
                    lineChar.PositionVertices[k].X += offsetX;
                }

                offsetX += addWidth;
            }
        }

        /// <summary>
        /// Outer values saved while nested p and font elements are open; each push is popped later
        /// in the same ParseHtmlNode call.
        /// </summary>
        private Stack<TextAlign> _alignStack = new Stack<TextAlign>();
        private Stack<bool> _newlineStack = new Stack<bool>();
        private Stack<Color> _colorStack = new Stack<Color>();

        /// <summary>
        /// Element effects apply before the children and are undone after them: br ends the line,
        /// font with a color swaps e.Color, and p starts a line and may set alignment. Text nodes
        /// produce characters; other nodes only recurse.
        /// </summary>
        public void ParseHtmlNode(HtmlAgilityPack.HtmlNode node, ParseArgs e)
        {
            var procAlign = false;
            var procFont = false;
            var procParagraph = false;

            if (string.Equals(node.Name, "br", StringComparison.OrdinalIgnoreCase))
            {
                // Justify is not applied on explicit breaks, so the line before a break stays
                // unjustified.
                if (e.align != TextAlign.Justify) ApplyAlign(e.linestartCharIndex, e);
                e.cursorPosition.x = 0;
                e.cursorPosition.y -= e.lineHeight;
                e.linestartCharIndex = e.chars.Count;
            }

            if (string.Equals(node.Name, "font", StringComparison.OrdinalIgnoreCase))
            {
                var attribute = node.Attributes["color"];
                if (attribute != null)
                {
                    procFont = true;
                    _colorStack.Push(e.Color);
                    e.Color = new Color(attribute.Value);
                }
            }

            if (string.Equals(node.Name, "p", StringComparison.OrdinalIgnoreCase))
            {
                e.linestartCharIndex = e.chars.Count;
                _newlineStack.Push(e.newLine);
                procParagraph = true;
                e.newLine = true;
                var attributeAlign = node.Attributes["align"];
                if (attributeAlign != null)
                {
                    _alignStack.Push(e.align);
                    procAlign = true;
                    // Case-sensitive; an unknown value keeps the current alignment but is still
                    // pushed and restored.
                    switch (attributeAlign.Value)
                    {
                        case "left":
                            e.align = TextAlign.Left;
                            break;
                        case "right":
                            e.align = TextAlign.Right;
                            break;
                        case "center":
                            e.align = TextAlign.Center;
                            break;
                        case "justify":
                            e.align = TextAlign.Justify;
                            break;
                    }
                }
            }

            if (node is HtmlAgilityPack.HtmlTextNode)
            {
                var text = node.InnerText;

                // Runs of spaces give empty entries, which the check below skips.
                var words = text.Split(' ');

                foreach (var word in words)
                {
                    if (!string.IsNullOrEmpty(word.Trim()))
                    {
                        // The trailing space is laid out with the word so its advance counts in
                        // the measured width and separates words.
                        var fontString = BuildString(word + " ", e.spacing);
                        if (fontString.Bounds.IsValid())
                        {
                            var width = fontString.Bounds.GetSize().X;
                            // A word crossing lineWidth closes the current line with ApplyAlign,
                            // justify included, and moves to the next line.
                            if (e.cursorPosition.x + width > e.lineWidth)
                            {
                                ApplyAlign(e.linestartCharIndex, e);
                                e.cursorPosition.y -= e.lineHeight;
                                e.cursorPosition.x = 0;
                                e.linestartCharIndex = e.chars.Count;
                            }

                            // Moves the quads from the word's origin to the cursor and records
                            // them both in e.chars, for later alignment, and in the overall
                            // bounds.
                            foreach (var stringChar in fontString.Chars)
                            {
                                for (var i = 0; i < stringChar.PositionVertices.Length; i++)
                                {
                                    stringChar.PositionVertices[i].X += e.cursorPosition.x;
                                    stringChar.PositionVertices[i].Y += e.cursorPosition.y;
                                }
                                stringChar.Color = e.Color;
                                e.chars.Add(stringChar);
                                e.result.Bounds.Test(stringChar.PositionVertices);
                            }

                            e.cursorPosition.x += width;
                        }
                    }
                }
            }
            else
            {
                foreach (var childNode in node.ChildNodes) ParseHtmlNode(childNode, e);
            }

            if (procParagraph)
            {
                // Closing a paragraph aligns its open line, unless justified, and drops the cursor
                // two line heights, leaving a blank line.
                if (e.newLine)
                {
                    if (e.align != TextAlign.Justify) ApplyAlign(e.linestartCharIndex, e);
                    e.cursorPosition.x = 0;
                    e.cursorPosition.y -= e.lineHeight;
                    e.cursorPosition.y -= e.lineHeight;
                    e.linestartCharIndex = e.chars.Count;
                }
                e.newLine = _newlineStack.Pop();
            }
            if (procAlign)
            {
                e.align = _alignStack.Pop();
            }
            if (procFont) e.Color = _colorStack.Pop();

        }

        /// <summary>
        /// Starts the cursor at the origin, and each new line moves down by lineHeight. Text after
        /// the last br or closing p never goes through ApplyAlign.
        /// </summary>
        public FontString BuildHtml(string s, float lineWidth, float lineHeight, float spacing)
        {
            var htmlDoc = new HtmlAgilityPack.HtmlDocument();
            htmlDoc.LoadHtml(s);

            var args = new ParseArgs
            {
                chars = new List<FontStringChar>(),
                cursorPosition = new CursorPosition(),
                lineHeight = lineHeight,
                lineWidth = lineWidth,
                spacing = spacing,
                result = new FontString(),
                
            };
            args.linestartCharIndex = 0;

            args.cursorPosition.x = 0f;
            args.cursorPosition.y = 0f;


            ParseHtmlNode(htmlDoc.DocumentNode, args);

            // Also passes lineWidth to the result bounds after all characters have been tested.
            args.result.Bounds.Test(args.lineWidth,0f,0f);
            

            foreach (var character in args.chars)
                args.result.Chars.Add(character);

            return args.result;
        }
    }

    public class CursorPosition
    {
        public float x;
        public float y;
    }

    /// <summary>
    /// Mutable state shared by every ParseHtmlNode call in one BuildHtml pass.
    /// </summary>
    public class ParseArgs
    {
        public TextAlign align;
        public bool newLine;

        public float lineWidth;
        public float lineHeight;
        public float spacing;
        /// <summary>
        /// First character of the current line in chars; ApplyAlign shifts from here to the end.
        /// </summary>
        public int linestartCharIndex;

        public CursorPosition cursorPosition;
        public List<FontStringChar> chars;
        public FontString result;

        public Color Color = Color.White;
    }

    public class ResourceBmFontGlyph
    {
        public ResourceImage Texture;
        public float OffsetX;
        public float OffsetY;
        public float PositionX;
        public float PositionY;
        public float SizeX;
        public float SizeY;
        public float FrameSizeX;
        public float FrameSizeY;
        public float Advance;

        /// <summary>
        /// Returned for every missing character; all its fields are zero and its Texture is null.
        /// </summary>
        public static ResourceBmFontGlyph Empty = new ResourceBmFontGlyph();
    }

    public class FontString
    {
        public Bounds Bounds = new Bounds();
        public List<FontStringChar> Chars = new List<FontStringChar>();
    }

    public class FontStringChar
    {
        public ResourceImage Image;

        public Vector[] PositionVertices;
        public Vector[] TextureVertices;
        public ushort[] Indexes;

        public Color Color = Color.White;
    }
}
