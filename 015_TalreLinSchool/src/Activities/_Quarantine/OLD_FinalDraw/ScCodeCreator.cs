/*
 * Builds one PNG by placing code images side by side. Start runs ComputeImage once. Each name in
 * m_Code is loaded as a texture from the Icone/Old_FinalDraw/Code resources and turned into a
 * color signal. A white canvas is sized to hold them all, and each image is stamped in from left
 * to right. The result is converted to a texture and written to a file in the working directory,
 * while OnGUI keeps a fixed text box on screen.
 */
using System.Collections.Generic;
using UnityEngine;


namespace TalreLin.School.Activities._Quarantine.OLD_FinalDraw
{
    public class ScCodeCreator : MonoBehaviour
    {
        string[] m_Code1  = new string[] { "a", "b", "1", "c", "2", "h", "g", "3", "j", "k", "l" };
        string[] m_Code2  = new string[] { "g", "3", "m", "b", "a", "j", "1" };
        string[] m_Code3  = new string[] { "a", "4", "b", "i", "3", "c", "2", "h", "e", "l", "1", "m", "d", "5", "g", "k", "f", "0" };
        string[] m_Code4  = new string[] { "a", "b", "j", "1", "6", "c", "2", "l", "3", "d", "e", "i", "m", "4", "f", "g", "h", "7", "k" };
        string[] m_Code5  = new string[] { "2", "3", "l", "j", "9", "8", "7", "c", "e", "b", "i", "a", "1" };
        string[] m_Code6  = new string[] { "b", "d", "j", "6", "7", "a", "c", "2", "3", "4", "l" };
        string[] m_Code7  = new string[] { "a", "d", "h", "k", "4", "f", "6", "l", "m", "c", "j", "b" };
        string[] m_Code8  = new string[] { "b", "9", "8", "6", "4", "j", "k", "7", "3", "a", "b" };
        string[] m_Code9  = new string[] { "a", "7", "8", "4", "b", "l", "2", "6", "j", "5", "3", "c", "9", "1", "m", "f", "0", "d" };
        string[] m_Code10 = new string[] { "a", "b", "j", "4", "8", "c", "9", "2", "7", "q", "6", "h", "l", "5", "e", "m", "d" };
        string[] m_Code11 = new string[] { "a", "r", "b", "m", "e", "g", "q", "l", "h", "c", "6", "i", "0", "8", "9", "b", "j", "p", "7", "a" };
        /// <summary>
        /// Names of the resource images to load; their order here is the left-to-right order in the
        /// output.
        /// </summary>
        string[] m_Code   = new string[] { "n", "r", "7", "2", "3", "h", "l", "x", "v", "c", "6", "8", "e", "4", "b", "j", "a" };
        /// <summary>
        /// Goes into the output file name, giving ./Chapter12Code.png.
        /// </summary>
        int ChapterNum = 12;
        // Use this for initialization
        void Start()
        {
            ComputeImage();
        }

        void ComputeImage()
        {
            var LImageCode = new List<SgSignal<UnityEngine.Color>>();
            for (int i = 0; i < m_Code.Length; i++)
            {
                SgSignal<UnityEngine.Color> IC = LoadImage(m_Code[i]);
                LImageCode.Add(IC);
            }


            // The canvas is as wide as all images together and as tall as the tallest: images of
            // 10×20 and 12×16 give 22×20. It starts white, so the area above shorter images stays
            // white.
            SgSignal<UnityEngine.Color> D = new SgSignal<UnityEngine.Color>(ComputeGlobalSize(LImageCode));
            D.SetAll(new UnityEngine.Color(1, 1, 1), null);
            AddAllImages(ref D, LImageCode);

            Texture2D text = new Texture2D(4, 4);
            SgColor.TextureFromColor(ref text, D);
            SgColor.SavePng(text, "./Chapter" + ChapterNum.ToString() + "Code.png");
            Debug.Log("Done");
        }

        void OnGUI()
        {
            GUI.TextArea(new Rect(0, 0, 300, 300), "FINI!");
        }

        SgSignal<UnityEngine.Color> LoadImage(string _name)
        {
            var D = new SgSignal<UnityEngine.Color>();
            Texture2D text = (Texture2D)Resources.Load("Icone/Old_FinalDraw/Code/"+ _name);
            SgColor.ColorFromTexture(ref D, text);
            return D;
        }

        P2i ComputeGlobalSize(List<SgSignal<Color>> LImageCode)
        {
            P2i GlobalSize = new P2i(0, 0);

            for (int i = 0; i < LImageCode.Count; i++)
            {
                GlobalSize.x += LImageCode[i].GetWidth();
                GlobalSize.y = GlobalSize.y >= LImageCode[i].GetHeight() ? GlobalSize.y : LImageCode[i].GetHeight();
            }
            return GlobalSize;
        }

        void AddAllImages(ref SgSignal<Color> ImBase, List<SgSignal<Color>> LImageCode)
        {
            // Every image starts at y 0, and each one starts at the x where the previous image's
            // width ends.
            P2i Pos = new P2i(0, 0);
            for (int i = 0;i< LImageCode.Count; i++)
            {
                DrawOnImage(ref ImBase, Pos, LImageCode[i]);
                Pos.x += LImageCode[i].GetWidth();
            }
        }


        /// <summary>
        /// Copies only pixels with alpha above 0 and forces them fully opaque, so transparent parts
        /// of an image keep the canvas color beneath; each pixel lands at _Pos plus its own x and
        /// y.
        /// </summary>
        public static void DrawOnImage(ref SgSignal<Color> ImBase, P2i _Pos, SgSignal<Color> ImToDraw)
        {
            for (int x = 0; x < ImToDraw.GetWidth(); x++)
            {
                for (int y = 0; y < ImToDraw.GetHeight(); y++)
                {
                    
                    Color C = ImToDraw.Get(x, y);
                    if (C.a > 0)
                    {
                        C.a = 1;
                        ImBase.Set(_Pos.x + x, _Pos.y + y, C);
                    }
                }
            }
        }


    }
}
