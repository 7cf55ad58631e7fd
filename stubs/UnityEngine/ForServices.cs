// Additions to the stand-in engine for the app services (003, 011, 021, 026, 027, 031, 032, 033), written for this
// project from their callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static partial class Application
    {
        /// <summary>The store that installed the app; a stand-alone build has none.</summary>
        public static string installerName => "";
    }

    public static partial class SystemInfo
    {
        /// <summary>Null: the stand-in has no graphics device, like a player run with -nographics.</summary>
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
    }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
    }

    public partial class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public partial class Renderer
    {
        Material m_Material;

        /// <summary>This renderer's own material, made on first use.</summary>
        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
    }

    public partial class AudioSource : Behaviour
    {
        /// <summary>Plays nothing: the stand-in has no audio.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    /// <summary>
    /// With binary data the form is sent as multipart/form-data (text fields, then files), as Unity does.
    /// </summary>
    public partial class WWWForm
    {
        readonly List<(string field, byte[] data, string fileName, string mimeType)> m_Files = new List<(string, byte[], string, string)>();
        string m_Boundary;

        bool IsMultipart => m_Files.Count > 0;
        string Boundary => m_Boundary ??= Guid.NewGuid().ToString("N");

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
            m_Files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));

        Dictionary<string, string> MultipartHeaders => new Dictionary<string, string> { { "Content-Type", "multipart/form-data; boundary=\"" + Boundary + "\"" } };

        byte[] MultipartData()
        {
            using (var body = new MemoryStream())
            {
                void Write(string text) { var b = Encoding.UTF8.GetBytes(text); body.Write(b, 0, b.Length); }
                foreach (var field in m_Fields)
                    Write($"--{Boundary}\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"{field.Key}\"\r\n\r\n{field.Value}\r\n");
                foreach (var file in m_Files)
                {
                    Write($"--{Boundary}\r\nContent-Type: {file.mimeType}\r\nContent-disposition: form-data; name=\"{file.field}\"; filename=\"{file.fileName}\"\r\n\r\n");
                    body.Write(file.data, 0, file.data.Length);
                    Write("\r\n");
                }
                Write($"--{Boundary}--\r\n");
                return body.ToArray();
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4 }
}
