/*
 * Shows the .tga images of one folder in an SFML window and steps through them with keys, clicks
 * and the mouse wheel. Go takes the first argument's path, lists every .tga file in that folder,
 * finds the path's place in the list, then runs a loop capped at 30 frames per second. Each frame
 * dispatches window events first, whose handlers record wheel movement, refit the image on resize
 * or close the window. It then polls input, moves the index with wrap-around and loads the chosen
 * file. LoadImage turns a file into a textured rectangle that ResizeImage fits to the window, and
 * the loop draws whichever rectangle is current.
 */
using System;
using System.IO;
using SFML.Window;
using SFML.Graphics;
using System.Windows.Forms;
namespace rallarix
{
    class Program
    {
        /// <summary>
        /// Starting window size in pixels; later sizes arrive through app_Resize.
        /// </summary>
        const int DEFAULTWIDTH = 800;
        const int DEFAULTHEIGHT = 600;
        RenderWindow app;
        RectangleShape shape;
        /// <summary>
        /// Wheel delta from the latest event, set during DispatchEvents and reset to zero at the
        /// end of every frame, so one wheel movement counts in one frame only; negative steps
        /// forward, positive steps back.
        /// </summary>
        int mousescroll;
        static void Main(string[] args)
        {
            new Program().Go(args);
        }
        public void Go(string[] args)
        {
            // Without a file argument there is nothing to show, so only a hint appears.
            if (args.Length == 0)
            {
                MessageBox.Show("Ensure Windows has .tga files associated with this executable. Then, click on .tga files to view them.\n\nPress OK to exit.", "Teltavel TGA viewer");
                return;
            }

            bool isreleased = true;
            int index;
            string[] files = Directory.GetFiles(Path.GetDirectoryName(args[0]), "*.tga");
            mousescroll = 0;
            // Falls back to 0 when the argument is not found as an exact string in files.
            index = GetIndex(args[0], files);

            Styles style = Styles.Resize | Styles.Close;
            try
            {
                app = new RenderWindow(new VideoMode(DEFAULTWIDTH, DEFAULTHEIGHT, 32), string.Empty, style);
                app.SetFramerateLimit(30);
                app.Closed += new EventHandler(app_Closed);
                app.Resized += new EventHandler<SizeEventArgs>(app_Resize);
                app.MouseWheelMoved += new EventHandler<MouseWheelEventArgs>(app_MouseWheelMoved);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message, "Teltavel TGA viewer");
                return;
            }
            // The first picture loads from the argument itself, not from files[index].
            shape = LoadImage(args[0]);
            while (app.IsOpen)
            {
                app.DispatchEvents();

                // Clear screen
                app.Clear(new Color(64, 64, 64));

                // Keys and buttons are read desktop-wide, so they count only in focus.
                bool focus = app.HasFocus();
                if (focus && Keyboard.IsKeyPressed(Keyboard.Key.Escape))
                {
                    app_Closed(null, null);
                }
                if (focus && Mouse.IsButtonPressed(Mouse.Button.Right))
                {
                    MessageBox.Show("Teltavel TGA viewer\n\nby Alex Rowan\nstudio.example\n\nLeft/Right arrow = next picture\nLeft-click = next picture (click left side of screen to view previous image)\nESC = exit", "Teltavel TGA viewer");
                }
                bool left = false;
                // A left click picks its direction by which half of the window it lands in; a
                // click exactly on the midline sets neither flag.
                if (focus && Mouse.IsButtonPressed(Mouse.Button.Left) && Mouse.GetPosition(app).X < app.Size.X / 2)
                {
                    left = true;
                }
                bool right = false;
                if (focus && Mouse.IsButtonPressed(Mouse.Button.Left) && Mouse.GetPosition(app).X > app.Size.X / 2)
                {
                    right = true;
                }
                // && binds tighter than ||, so focus guards only the key test; the click flags
                // already include it. isreleased must be true for any step, so a held key or
                // button advances once instead of every frame.
                if ((focus && Keyboard.IsKeyPressed(Keyboard.Key.Right) || right || mousescroll < 0) && isreleased)
                {
                    isreleased = false;                         // this is here to make sure that the user releases (and doesn't hold down) the left/right key
                    index++;
                    // Wraps from the last file to the first; the step back below does the reverse.
                    if (index > files.Length - 1)
                    {
                        index = 0;
                    }
                    shape = LoadImage(files[index]);
                }
                else if ((focus && Keyboard.IsKeyPressed(Keyboard.Key.Left) || left || mousescroll > 0) && isreleased)
                {
                    isreleased = false;                         // this is here to make sure that the user releases (and doesn't hold down) the left/right key
                    index--;
                    if (index < 0)
                    {
                        index = files.Length - 1;
                    }
                    shape = LoadImage(files[index]);
                }
                // isreleased returns only once no arrow key or left button is down. After a wheel
                // step this usually happens in the same frame, so each wheel event still steps
                // once.
                if (!Keyboard.IsKeyPressed(Keyboard.Key.Left) && !Keyboard.IsKeyPressed(Keyboard.Key.Right) && isreleased == false && !Mouse.IsButtonPressed(Mouse.Button.Left))
                {
                    isreleased = true;
                }
                mousescroll = 0;
                // Draw the sprite
                if (shape != null)
                    app.Draw(shape);
                // Update the window
                
                app.Display();
            }
        }
        /// <summary>
        /// Linear search by exact string equality; returns 0 when nothing matches.
        /// </summary>
        private int GetIndex(string path, string[] files)
        {
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i] == path)
                    return i;
            }
            return 0;
        }
        /// <summary>
        /// Returns null after a message when the file cannot be read as an image, and the loop then
        /// just skips drawing. On success the title shows the file name and its pixel size.
        /// </summary>
        private RectangleShape LoadImage(string path)
        {
            Image image;
            try
            {
                image = new Image(path);
            }
            catch
            {
                MessageBox.Show(string.Format("Error loading image:\n{0}", path), "Teltavel TGA viewer");
                return null;
            }
            RectangleShape shape = new RectangleShape();
            shape.Texture = new Texture(image);
            ResizeImage(shape);
            app.SetTitle(string.Format("{0}             ({1}x{2})", Path.GetFileName(path), shape.Texture.Size.X, shape.Texture.Size.Y));
            return shape;
        }
        /// <summary>
        /// Scales to the window width if the height still fits, else to the height, centring along
        /// the other axis. Window 800x600, texture 1000x500: ratio 0.8, size 800x400, position
        /// (0,100). Texture 400x800: 2 gives 1600 &gt; 600, so ratio 0.75, size 300x600, position
        /// (250,0).
        /// </summary>
        private RectangleShape ResizeImage(RectangleShape shape)
        {
            // Fit the shape to the window (and center)
            float ratio = (float)app.Size.X / shape.Texture.Size.X;

            if (shape.Texture.Size.Y * ratio <= app.Size.Y)
            {
                shape.Size = new SFML.System.Vector2f(shape.Texture.Size.X * ratio, shape.Texture.Size.Y * ratio);
                float pady = app.Size.Y - shape.Size.Y;
                shape.Position = new SFML.System.Vector2f(0, pady / 2);
                return shape;
            }
            ratio = (float)app.Size.Y / shape.Texture.Size.Y;
            shape.Size = new SFML.System.Vector2f(shape.Texture.Size.X * ratio, shape.Texture.Size.Y * ratio);
            float padx = app.Size.X - shape.Size.X;
            shape.Position = new SFML.System.Vector2f(padx / 2, 0);
            return shape;
        }
        private void app_MouseWheelMoved(object sender, MouseWheelEventArgs e)
        {
            mousescroll = e.Delta;
        }

        /// <summary>
        /// The view is reset to the new pixel size so shape coordinates stay one-to-one with window
        /// pixels instead of stretching with the old view.
        /// </summary>
        private void app_Resize(object sender, SizeEventArgs e)
        {
            app.SetView(new SFML.Graphics.View(new SFML.System.Vector2f(e.Width / 2, e.Height / 2), new SFML.System.Vector2f(e.Width, e.Height)));
            if (shape != null)
                shape = ResizeImage(shape);
        }
        /// <summary>
        /// Closing ends the main loop, which checks IsOpen; Escape calls this too.
        /// </summary>
        private void app_Closed(object sender, EventArgs e)
        {
            app.Close();
        }
    }
}
