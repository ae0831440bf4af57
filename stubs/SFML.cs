// Stand-in for the SFML.Net binding, which no registry here serves: only the members that
// src/Program.cs calls, each handing the work to Debian's CSFML (libcsfml-dev).
using System;
using System.Runtime.InteropServices;
using SFML.Graphics;
using SFML.System;
using SFML.Window;

namespace SFML.System
{
    public struct Vector2f
    {
        public float X, Y;
        public Vector2f(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
    public struct Vector2u
    {
        public uint X, Y;
    }
    public struct Vector2i
    {
        public int X, Y;
    }
}
namespace SFML.Window
{
    public struct VideoMode
    {
        public uint Width, Height, BitsPerPixel;
        public VideoMode(uint width, uint height, uint bitsPerPixel)
        {
            Width = width;
            Height = height;
            BitsPerPixel = bitsPerPixel;
        }
    }
    [Flags]
    public enum Styles
    {
        Resize = 2,
        Close = 4
    }
    public static class Keyboard
    {
        public enum Key
        {
            Escape = 36,
            Left = 71,
            Right = 72
        }
        [DllImport("csfml-window", EntryPoint = "sfKeyboard_isKeyPressed")] public static extern bool IsKeyPressed(Key key);
    }
    public static class Mouse
    {
        public enum Button
        {
            Left,
            Right
        }
        [DllImport("csfml-window", EntryPoint = "sfMouse_isButtonPressed")] public static extern bool IsButtonPressed(Button button);
        public static Vector2i GetPosition(RenderWindow window) => sfMouse_getPositionRenderWindow(window.CPointer);
        [DllImport("csfml-graphics")] static extern Vector2i sfMouse_getPositionRenderWindow(IntPtr window);
    }
    public class SizeEventArgs : EventArgs
    {
        public uint Width, Height;
    }
    public class MouseWheelEventArgs : EventArgs
    {
        public int Delta;
    }
}
namespace SFML.Graphics
{
    public struct Color
    {
        public byte R, G, B, A;
        public Color(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
            A = 255;
        }
    }
    /// <summary>
    /// Texture, RectangleShape, View and RenderWindow never free their CSFML objects in this stub,
    /// unlike SFML.Net, where these classes are disposable and release them on Dispose or
    /// finalization.
    /// </summary>
    public class RenderWindow
    {
        internal IntPtr CPointer;
        public event EventHandler Closed;
        public event EventHandler<SizeEventArgs> Resized;
        public event EventHandler<MouseWheelEventArgs> MouseWheelMoved;
        public RenderWindow(VideoMode mode, string title, Styles style)
        {
            CPointer = sfRenderWindow_create(mode, title, (uint)style, IntPtr.Zero);
            if (CPointer == IntPtr.Zero || !IsOpen)
                throw new Exception("Failed to create the window");
        }
        public bool IsOpen => sfRenderWindow_isOpen(CPointer);
        public Vector2u Size => sfRenderWindow_getSize(CPointer);
        public bool HasFocus() => sfRenderWindow_hasFocus(CPointer);
        // Raises the handlers of each pending event; the array holds one sfEvent, its type first.
        public void DispatchEvents()
        {
            int[] e = new int[8];
            while (sfRenderWindow_pollEvent(CPointer, e))
            {
                // Only these three event types raise handlers in this stub, while SFML.Net's
                // DispatchEvents also raises the key, mouse button, focus and other window events.
                if (e[0] == 0)
                    Closed?.Invoke(this, EventArgs.Empty);
                else if (e[0] == 1)
                    Resized?.Invoke(this, new SizeEventArgs { Width = (uint)e[1], Height = (uint)e[2] });
                else if (e[0] == 7)
                    MouseWheelMoved?.Invoke(this, new MouseWheelEventArgs { Delta = e[1] });
            }
        }
        public void SetFramerateLimit(uint limit) => sfRenderWindow_setFramerateLimit(CPointer, limit);
        public void Clear(Color color) => sfRenderWindow_clear(CPointer, color);
        public void Draw(RectangleShape shape) => sfRenderWindow_drawRectangleShape(CPointer, shape.CPointer, IntPtr.Zero);
        public void Display() => sfRenderWindow_display(CPointer);
        public void Close() => sfRenderWindow_close(CPointer);
        public void SetTitle(string title) => sfRenderWindow_setTitle(CPointer, title);
        public void SetView(View view) => sfRenderWindow_setView(CPointer, view.CPointer);
        [DllImport("csfml-graphics")] static extern IntPtr sfRenderWindow_create(VideoMode mode, string title, uint style, IntPtr settings);
        [DllImport("csfml-graphics")] static extern bool sfRenderWindow_isOpen(IntPtr window);
        [DllImport("csfml-graphics")] static extern Vector2u sfRenderWindow_getSize(IntPtr window);
        [DllImport("csfml-graphics")] static extern bool sfRenderWindow_hasFocus(IntPtr window);
        [DllImport("csfml-graphics")] static extern bool sfRenderWindow_pollEvent(IntPtr window, [Out] int[] e);
        [DllImport("csfml-graphics")] static extern void sfRenderWindow_setFramerateLimit(IntPtr window, uint limit);
        [DllImport("csfml-graphics")] static extern void sfRenderWindow_clear(IntPtr window, Color color);
        [DllImport("csfml-graphics")] static extern void sfRenderWindow_drawRectangleShape(IntPtr window, IntPtr shape, IntPtr states);
        [DllImport("csfml-graphics")] static extern void sfRenderWindow_display(IntPtr window);
        [DllImport("csfml-graphics")] static extern void sfRenderWindow_close(IntPtr window);
        [DllImport("csfml-graphics")] static extern void sfRenderWindow_setTitle(IntPtr window, string title);
        [DllImport("csfml-graphics")] static extern void sfRenderWindow_setView(IntPtr window, IntPtr view);
    }
    public class Image
    {
        internal IntPtr CPointer;
        public Image(string path)
        {
            CPointer = sfImage_createFromFile(path);
            if (CPointer == IntPtr.Zero)
                throw new Exception("Failed to load image " + path);
        }
        ~Image() => sfImage_destroy(CPointer);
        [DllImport("csfml-graphics")] static extern IntPtr sfImage_createFromFile(string path);
        [DllImport("csfml-graphics")] static extern void sfImage_destroy(IntPtr image);
    }
    public class Texture
    {
        internal IntPtr CPointer;
        /// <summary>
        /// A texture that CSFML fails to create leaves CPointer zero here, unlike SFML.Net, which
        /// throws a LoadingFailedException.
        /// </summary>
        public Texture(Image image) => CPointer = sfTexture_createFromImage(image.CPointer, IntPtr.Zero);
        public Vector2u Size => sfTexture_getSize(CPointer);
        [DllImport("csfml-graphics")] static extern IntPtr sfTexture_createFromImage(IntPtr image, IntPtr area);
        [DllImport("csfml-graphics")] static extern Vector2u sfTexture_getSize(IntPtr texture);
    }
    public class RectangleShape
    {
        internal IntPtr CPointer = sfRectangleShape_create();
        Texture texture;
        Vector2f size, position;
        public Texture Texture
        {
            get => texture;
            // Setting a null texture throws a NullReferenceException in this stub, whereas
            // SFML.Net accepts null and removes the texture.
            set { texture = value; sfRectangleShape_setTexture(CPointer, value.CPointer, true); }
        }
        public Vector2f Size
        {
            get => size;
            set { size = value; sfRectangleShape_setSize(CPointer, value); }
        }
        public Vector2f Position
        {
            get => position;
            set { position = value; sfRectangleShape_setPosition(CPointer, value); }
        }
        [DllImport("csfml-graphics")] static extern IntPtr sfRectangleShape_create();
        [DllImport("csfml-graphics")] static extern void sfRectangleShape_setTexture(IntPtr shape, IntPtr texture, bool resetRect);
        [DllImport("csfml-graphics")] static extern void sfRectangleShape_setSize(IntPtr shape, Vector2f size);
        [DllImport("csfml-graphics")] static extern void sfRectangleShape_setPosition(IntPtr shape, Vector2f position);
    }
    public class View
    {
        internal IntPtr CPointer = sfView_create();
        public View(Vector2f center, Vector2f size)
        {
            sfView_setCenter(CPointer, center);
            sfView_setSize(CPointer, size);
        }
        [DllImport("csfml-graphics")] static extern IntPtr sfView_create();
        [DllImport("csfml-graphics")] static extern void sfView_setCenter(IntPtr view, Vector2f center);
        [DllImport("csfml-graphics")] static extern void sfView_setSize(IntPtr view, Vector2f size);
    }
}
