using System;
using System.Windows;

using System.Drawing;   //needed for Rectangle

namespace SmartTechnology
{
    //
    //This utility allows you to save/restore 
    //WPF window size and position in application's User.config file.
    //In the Visual Studio project you need to add a reference to "System.Windows.Forms"
    //because it contains "Screen" object. 
    //Additionaly this code is written so it does not throw exception if user disconnected one or more monitors.
    // You can add a line of code in your "OnClosing" event of the main/parent window:  
    // SmartTechnology.WindowRestore.Save(this);
    //

    class WindowRestore
    {
        Window m_window;
        double m_width;
        double m_height;

        public WindowRestore() { }

        /// <summary>
        /// Applies the saved placement immediately; the arguments serve as minimum size and as the
        /// fallback placement.
        /// </summary>
        public WindowRestore(Window window, double width, double height, double left, double top, WindowState defaultState) {
            Restore(window, width, height, left, top, defaultState);
        }


        public static void RestoreWindowSize(Window window) {
            if (window.ResizeMode != ResizeMode.NoResize) {
                window.Width = Properties.Settings.Default.width;
                window.Height = Properties.Settings.Default.height;
            }
        }

        public static void Save(Window window) {
            // NoResize windows never write their size, so earlier saved values stay.
            if (window.ResizeMode != ResizeMode.NoResize) {
                Properties.Settings.Default.width = window.Width;
                Properties.Settings.Default.height = window.Height;
            }

            Properties.Settings.Default.left = window.Left;
            Properties.Settings.Default.top = window.Top;
            // Stored as an int and cast back to WindowState in Restore.
            Properties.Settings.Default.state = (int)window.WindowState;

            Properties.Settings.Default.Save();
        }

        public static void SetWindow(Window window, double setWidth, double setHeight, double setLeft, double setTop, WindowState setState)
        {
            window.Width = setWidth;
            window.Height = setHeight;
            window.Left = setLeft;
            window.Top = setTop;
            window.WindowState = setState;
        }

        public void RestoreWindowSize() {
            // Size stays zero until Restore on a NoResize window or Save has captured it.
            if (m_width == 0 || m_height == 0) {
                return;
            }

            if (m_window == null) {
                return;
            }

            m_window.Width = m_width;
            m_window.Height = m_height;
        }

        public void Restore(Window window, double width, double height, double left, double top, WindowState defaultState) {
            try {
                m_window = window;
                //absolute minimum for window to open
                double l_width = width;
                double l_height = height;
                double l_left = left;
                double l_top = top;
                WindowState l_state = defaultState;


                // Saved settings replace the arguments here, so the arguments only matter below as
                // minimums and as the fallback.
                l_left = Properties.Settings.Default.left;
                l_top = Properties.Settings.Default.top;
                l_width = Properties.Settings.Default.width;
                l_height = Properties.Settings.Default.height;
                l_state = (WindowState)Properties.Settings.Default.state;

                // First of all checking whether user disconnected one or more monitors. 
                // Then windows are resized to default width and height - this is needed becasue
                // when the screen resolution changes, window can appear anywhere on the 
                // vitual desktop.

                System.Drawing.Rectangle combinedBounds = new Rectangle();
                // The area is the smallest rectangle holding every screen, wherever each is placed;
                // two 1920x1080 screens side by side give 3840x1080, one above the other 1920x2160.
                foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens) {
                    combinedBounds = Rectangle.Union(combinedBounds, screen.Bounds);
                }
                // Saved size never goes below the passed minimum; a saved width of 300 with a
                // minimum of 400 becomes 400.
                if (l_height < height) {
                    l_height = height;
                }
                if (l_width < width) {
                    l_width = width;
                }

                // Doubles are truncated to int, so a left of -7.5 becomes -7 for the fit test.
                System.Drawing.Rectangle windowBounds = new Rectangle((int)l_left, (int)l_top, (int)l_width, (int)l_height);

                if (window.ResizeMode != ResizeMode.NoResize) {
                    // Contains needs the whole window rectangle inside the area, so a partly
                    // off-screen window gets the defaults.
                    if (combinedBounds.Contains(windowBounds)) {//if all monitors still connected
                        SetWindow(window, l_width, l_height, l_left, l_top, l_state);
                    } else {//if some monitors were disconnected, set to their defaults
                        SetWindow(window, width, height, left, top, defaultState);
                    }
                } else {
                    // A NoResize window keeps its current size; only position and state come from
                    // settings.
                    m_width = window.Width;
                    m_height = window.Height;

                    // A NoResize window is never restored maximized.
                    if (l_state == WindowState.Maximized) {
                        l_state = WindowState.Normal;
                    }

                    if (combinedBounds.Contains(windowBounds)) {//if all monitors still connected
                        SetWindow(window, m_width, m_height, l_left, l_top, l_state);
                    } else {//if some monitors were disconnected, set to their defaults
                        SetWindow(window, m_width, m_height, left, top, l_state);
                    }
                }
            }
            catch (Exception) {
            }
        }

        public void Save() {
            if (m_window == null) {
                return;
            }

            Save(m_window);

            m_width = m_window.Width;
            m_height = m_window.Height;
        }
    }
}
