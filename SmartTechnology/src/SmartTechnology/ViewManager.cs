/*
 * Manages the set of profile views a device supplies for the current seed: it hosts them in a
 * tool-strip container's content panel, shows one at a time and offers a drop-down button for
 * switching between them. A single shared instance is created on first request; it subscribes to
 * profile events at construction and only acts once ViewManagerSetup has supplied the form,
 * container and tool strip. SeedChanged rebuilds the views. The CurrentViewIndex property is the
 * one place that switches views, and it records the chosen index per seed GUID. That map is loaded
 * from and saved to an XML file in the profile folder.
 */
namespace SmartTechnology
{
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Zalvazo;
using Zalvazo.CustomArgs;
using Zalvazo.DeviceSeeds;
using Zalvazo.Interfaces;
using ProfileEvents = Zalvazo.ProfileEvents;
using Zalvazo.ProfileEditorControl;
using Zalvazo.ProfileEvents;
using SaiNode.Schema.SD;

internal class ViewManager
{
    /// <summary>
    /// Tool-strip button that remembers which view index it selects. Its drop-down position matches
    /// that index, and CurrentViewIndex relies on this when it highlights the button.
    /// </summary>
    private class ToolStripViewButton: ToolStripButton
    {
        bool m_highlight;
        Color m_defaultColour;
        Color m_highlightColour = Color.LightBlue;
        
        public ToolStripViewButton( int viewIndex )
        {
            ViewIndex = viewIndex;
        }

        public int  ViewIndex { get; private set; }

        /// <summary>
        /// Turning the highlight on saves the current back colour before applying the highlight
        /// colour. Turning it off puts the saved colour back.
        /// </summary>
        public bool Highlight
        {
            set
            {
                if (m_highlight)
                    this.BackColor = m_defaultColour;

                if (m_highlight == false && value == true)
                {
                    m_defaultColour = this.BackColor;
                    this.BackColor = m_highlightColour;
                }
                m_highlight = value;
            }
        }
    }

    public class Instance
    {
        /// <summary>
        /// Double-checked lock: the volatile field lets the unlocked null test skip the lock once
        /// the instance exists. The second test inside the lock stops two threads that both saw
        /// null from each building an instance.
        /// </summary>
        public static ViewManager Manager
        {
            get
            {
                if (m_instance == null)
                {
                    lock (Padlock)
                        if (m_instance == null)
                            m_instance = new ViewManager();
                }
                return m_instance;
            }
        }

        private static readonly object Padlock = new object();
        static volatile ViewManager m_instance = null;
    }

    /// <summary>
    /// Fixed positions in the supplied tool strip: the split button that holds the view drop-down
    /// sits at index 4, and individual view buttons are inserted from index 5. The drop-down is
    /// built only when a device gives more than MaximumToolStripViewButtons views.
    /// </summary>
    public const   int    DropDownButtonIndex       = 4;
               const   int    InsertButtonIndex         = 5;
               const   int    MaximumToolStripViewButtons= 1;
               private const string XmlViewsStatusFilename = "ViewsStatus.xml";
    

    int                                  m_currentViewIndex = -1;
    ReadOnlyCollection<IProfileView>     m_readOnlyViews;
    bool                                 m_isSetup          = false;
    bool                                 m_profileButtonState = false;
    bool                                 m_isDirty          = false;
    ToolStripContainer                   m_toolStripContainer;
    ToolStrip                            m_toolStrip;
    /// <summary>
    /// Last selected view index for each seed GUID. It survives device changes and is persisted by
    /// SaveViewsStatus.
    /// </summary>
    Dictionary< Guid, int >              m_seedViewStatus   = new Dictionary<Guid,int>();
    Profile                              m_profile;
    Controller                           m_controller;
    IProfileDevice                       m_loadedDeviceInstance;
    Guid                                 m_loadedAlias;
    MainForm                             m_parent;
    bool                                 m_viewsVisible = false;

    public ViewManager()
    {
        InitEvents();
    }

    /// <summary>
    /// Reports false before setup. The setter stores the flag even when there are no views, so a
    /// view selected later picks it up, but it applies the flag only to the current view.
    /// </summary>
    public bool ViewsVisible
    {
        get
        {
			if (!m_isSetup) return false;
			return m_viewsVisible;
        }

        set
        {
			if (!m_isSetup) return;
            m_viewsVisible = value;
            
			if (m_readOnlyViews == null) return;
			if (m_readOnlyViews.Count <= 0) return;
			if(CurrentViewIndex < 0) return;
		 
            PR("Number of views = " + m_readOnlyViews.Count);
            PR("Requesting view: " + CurrentViewIndex);

            m_readOnlyViews[CurrentViewIndex].Visible = m_viewsVisible;

            if (m_viewsVisible == true)
            {
                PR("View now visible");
            }
            else
            {
                PR("View now not visible");
            }
        }
    }

    /// <summary>
    /// True only when there is more than one view, which matches the condition used to broadcast
    /// ViewButtonActivatedChanged.
    /// </summary>
    public bool ViewsOnTheToolbar
    {
        get
        {
            if (m_readOnlyViews != null)
            {
                return (m_readOnlyViews.Count > 1);
            }

            return false;
        }
    }

    int CurrentViewIndex
    {
        get
        {
            return m_currentViewIndex;
        }

        // An in-range value different from the current one shows, highlights and focuses the new
        // view, hides the old one and marks the status dirty. Any out-of-range value, such as -1,
        // hides the current view and leaves no view selected. The setter needs m_readOnlyViews to
        // be set and a split button at DropDownButtonIndex.
        set
        {
            if (value >= 0  &&  value < m_readOnlyViews.Count)
            {
                if(   value   == m_currentViewIndex )  {  return;  }

                 m_isDirty    = true;

                ToolStripSplitButton splitButton         = m_toolStrip.Items[ DropDownButtonIndex ] as ToolStripSplitButton;
                ToolStripDropDown    dropDown            = splitButton.DropDown;
                ToolStripViewButton  lastWrapperToolStrip = null;

                m_toolStrip.Items[ DropDownButtonIndex ].Image = m_readOnlyViews[ value ].ViewIcon.ToBitmap();

                if( m_currentViewIndex != -1 )
                {
                    lastWrapperToolStrip      = dropDown.Items[ m_currentViewIndex ] as ToolStripViewButton;
                } 

                if( lastWrapperToolStrip != null )
                {
                    lastWrapperToolStrip.Highlight = false;
                }

                // With only one view no drop-down is built, so the item count guards this lookup.
                if (value < dropDown.Items.Count)
                {
                    lastWrapperToolStrip = dropDown.Items[value] as ToolStripViewButton;
                }
                if( lastWrapperToolStrip != null )
                {
                    lastWrapperToolStrip.Highlight = true;
                }

                m_readOnlyViews[value].Visible = m_viewsVisible;
 
                Control childControl = m_readOnlyViews[value] as Control;
                childControl.Focus();

                if (m_currentViewIndex != -1)
                {
                    m_readOnlyViews[m_currentViewIndex].Visible = false;
                }

                m_currentViewIndex = value;
                // Recording the choice under the current seed lets SeedChanged restore it when
                // that seed's device is loaded again.
                m_seedViewStatus[ Seeds.Instance . CurSeed . Guid ] = m_currentViewIndex;
            }
            else
            {
                if( m_currentViewIndex != -1 )
                {
                    if (m_readOnlyViews.Count > m_currentViewIndex)
                    {
                        m_readOnlyViews[m_currentViewIndex].Visible = false;
                    }
                }
                m_currentViewIndex = -1;
            }
        }
    }

    public void ViewManagerSetup(MainForm parent, ToolStripContainer toolStripContainer, ToolStrip toolStrip)
    {
        PR("View manager started");

        m_parent              = parent;
        m_toolStripContainer  = toolStripContainer;
        m_toolStrip           = toolStrip;
        
        // The saved per-seed indexes are loaded before the first SeedChanged so they can pick the
        // starting view.
        LoadViewsStatus();

        m_controller          = ProfileDoc.Instance.Profile.CurrentController;
        m_profile             = ProfileDoc.Instance.Profile.CurrentProfile;
        m_isSetup             = true;
    }

    /// <summary>
    /// Rebuilds the views for a device and alias. It does nothing until a controller and profile
    /// are known. It keeps the previous index when the same device is reloaded, and otherwise uses
    /// the index stored for the current seed, falling back to 0.
    /// </summary>
    public void SeedChanged(IProfileDevice deviceInstance, Guid alias)
    {
		if (m_controller == null || m_profile == null) return;
		if (deviceInstance == null) return;

        int     lastSelectedViewIndex = m_currentViewIndex;
        bool    deleteOldViews        = false;
        Control firstView             = null;
        bool    deviceChanging        = (deviceInstance != m_loadedDeviceInstance);

        // The view that was showing stays in the panel while the new views are added, and is
        // removed only at the end.
        if (m_readOnlyViews != null  &&  m_readOnlyViews.Count > 0)
        {
            if( m_readOnlyViews.Count > m_currentViewIndex && m_currentViewIndex >=0 )
            {
                firstView = m_readOnlyViews[ m_currentViewIndex ] as Control;
            }

            deleteOldViews = (firstView != null);

            foreach (IProfileView profileView in m_readOnlyViews)
            {
                profileView.Close();
            }

            if (m_readOnlyViews.Count > MaximumToolStripViewButtons)
            {
                if (m_readOnlyViews.Count <= MaximumToolStripViewButtons)
                {
                    foreach (IProfileView profileView in m_readOnlyViews)
                    {
                        m_toolStrip.Items.RemoveAt(InsertButtonIndex);
                    }
                }
                else
                {
                    m_toolStrip.Items[DropDownButtonIndex].Visible = false;
                }
            }

            m_readOnlyViews       = null;
            m_currentViewIndex    = -1;
        }
        
        // Remove every control except the view that was showing
        for (int i = 0; i < m_toolStripContainer.ContentPanel.Controls.Count; i++ )
        {
            if (firstView != null)
            {
                if (m_toolStripContainer.ContentPanel.Controls[i].Equals(firstView))
                {
                    continue;
                }
            }
            m_toolStripContainer.ContentPanel.Controls.RemoveAt(i);
			// Removing shifts the remaining controls down, so the scan restarts from 0. For
			// example, [A, kept, B]: A is removed, kept is skipped, B is removed, then a pass over
			// [kept] ends the loop.
			i = -1;
        }
                
        m_readOnlyViews = deviceInstance.Views(alias.ToString());
        
		if (m_readOnlyViews == null) return;

        PR("SeedChanged: Controller DLL has given us: "+ m_readOnlyViews.Count+ " views");

        // New views start hidden and are sized to the panel. Only the CurrentViewIndex setter
        // makes one visible.
        for( int i = 0; i < m_readOnlyViews.Count; i++)
        {
            m_readOnlyViews[i].Visible = false;
			m_readOnlyViews[i].InitData(m_profile, m_controller);
			
			m_readOnlyViews[i].Size = m_toolStripContainer.ContentPanel.Size;

			m_toolStripContainer.ContentPanel.Controls.Add(m_readOnlyViews[i] as Control);
        }

        if (m_readOnlyViews.Count > MaximumToolStripViewButtons)
        {
            if (m_readOnlyViews.Count <= MaximumToolStripViewButtons)
            {
                InsertViewButtons();
            }
            else
            {
                ViewDropDown();
            }
        }
        
        // m_currentViewIndex was reset to -1, so the setter does not treat the old index as
        // unchanged. If that index is beyond the new list, no view ends up selected.
        if (deviceChanging == false)
        {
            CurrentViewIndex = lastSelectedViewIndex;
        }
        else
        {
            if (m_readOnlyViews.Count > 0)
            {
                if (m_seedViewStatus.ContainsKey(Seeds.Instance.CurSeed.Guid))
                {
                    int viewIndex = m_seedViewStatus[ Seeds.Instance . CurSeed . Guid ];
                    if (viewIndex < m_readOnlyViews.Count  &&  viewIndex >=0)
                    {
                        CurrentViewIndex = viewIndex;
                    }
                    else
                    {
                        CurrentViewIndex = 0;
                    }
                }
                else
                {
                    CurrentViewIndex = 0;
                }
            }
        }

        // The kept old view was the only control left before the new views were appended, so it is
        // at position 0.
        if (deleteOldViews == true)
        {
            if (m_toolStripContainer.ContentPanel.Controls.Count > 0)
            {
                m_toolStripContainer.ContentPanel.Controls[0].Visible = false;
                m_toolStripContainer.ContentPanel.Controls.RemoveAt(0);
            }

        }

        ProfileEvents.EventsInstance.Events.ProfileButtonActivatedChanged.Broadcast(new ProfileButtonActivatedChanged(m_profileButtonState));
        ProfileEvents.EventsInstance.Events.ViewButtonActivatedChanged   .Broadcast(new ViewButtonActivatedChanged   (m_readOnlyViews.Count>1));
  

        // Remembered so that a language change can rebuild the same device's views.
        m_loadedDeviceInstance = deviceInstance;
        m_loadedAlias = alias;
    }

    /// <summary>
    /// Writes only when a selection has changed since the last save. The flag is cleared before
    /// writing, so a failed write is not retried until the next change. The output is
    /// &lt;ViewStatus&gt; holding one &lt;Seed View="index"&gt;guid&lt;/Seed&gt; per entry, and
    /// errors are passed to PR.
    /// </summary>
    public void SaveViewsStatus()
    {
        if (m_isDirty == false)
            return;

        m_isDirty = false;

        string usrProfileFile = Folders.Profile + "\\" + XmlViewsStatusFilename;

        XmlTextWriter writer = null;

        try
        {
            writer = new XmlTextWriter(usrProfileFile, null);
            // use indenting for readability
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.Namespaces = false;

            // always write out a version processing instruction first
            writer.WriteStartDocument();

            writer.WriteStartElement("ViewStatus");

            foreach (KeyValuePair<Guid, int> entry in m_seedViewStatus)
            {
                writer.WriteStartElement("Seed");
                writer.WriteStartAttribute("View");
                writer.WriteValue(entry.Value);
                writer.WriteEndAttribute();
                writer.WriteString(entry.Key.ToString());
                writer.WriteEndElement();
            }

            writer.WriteEndElement();

            writer.Flush();
        }
        catch ( Exception e )
        {
            PR( "SaveViewsStatus:" + e.ToString());
        }
        finally
        {
            if (writer != null)
                writer.Close();
        }
    }

    /// <summary>
    /// Cycles forward and wraps. For example, with three views at index 2 the next is 0, and from
    /// -1 the next is 0.
    /// </summary>
    public void Event_ShowNextView( NoArgs args)
    {
        if (m_readOnlyViews == null) return;
        int viewIndex = CurrentViewIndex;
        int numViews  = m_readOnlyViews.Count;

        ++viewIndex;
        if (viewIndex >= numViews)      viewIndex = 0;

        CurrentViewIndex        = viewIndex;
    }

    private static void PR(string msg)
    {
    }

    /// <summary>
    /// Reads the format SaveViewsStatus writes: the element's text is the GUID and its first, and
    /// only, attribute is the index. A bad value or a duplicate GUID throws, which stops the loop
    /// but keeps the entries already read. A missing file leaves the map unchanged.
    /// </summary>
    private void LoadViewsStatus()
    {
        string file = Folders.Profile + "\\" + XmlViewsStatusFilename;
        if (!File.Exists(file)) return;

        m_seedViewStatus.Clear();
        
        XmlDocument XmlDoc = new XmlDocument();
        // A null resolver stops the load from fetching external resources referenced by the file.
        XmlDoc.XmlResolver = null;
        try
        {
            XmlDoc.Load(file);
            XmlNodeList nodes = XmlDoc.GetElementsByTagName("Seed");

            try
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    Guid id = new Guid(nodes[i].ChildNodes[0].Value);
                    int  viewIndex = Int32.Parse(nodes[i].Attributes[0].Value);

                    m_seedViewStatus.Add(id, viewIndex);
                }
            }
            catch (Exception e)
            {
                PR(e.ToString());
            }
        }
        catch (Exception e)
        {
            PR(e.ToString());
        }
    }

    /// <summary>
    /// Subscriptions are made when the single instance is built, so events arriving before setup
    /// reach handlers that return early on missing state.
    /// </summary>
    void InitEvents()
    {
        ProfileEventsClass events = (ProfileEventsClass) ProfileEvents.EventsInstance.Events;

        events.NewProfileData           .Register( new Handler<NewProfileDataArgs>         ( Event_ControlDataChanged ) ) ;
        events.ProfileButtonActivatedChanged.Register(new Handler<ProfileButtonActivatedChanged>(Event_ProfileButtonStateTracker));
        events.Command_ViewPressedFirstHandler(new Handler<NoArgs>(Event_ShowNextView));
        events.SetViewByIdFirstHandler(new Handler<SetViewByIdArgs>(Event_SetViewById));
        events.LanguageChanged          .Register( new Handler<NoArgs>                      ( Event_LanguageChanged   ) ) ;
    }

    void InsertViewButtons()
    {
        m_toolStrip.Items[DropDownButtonIndex].Visible = false;
        // Each button is inserted at the same position, so inserting from last to first leaves
        // them in view order. For example, with three views, 2 goes in, then 1 before it, then 0.
        for (int i = m_readOnlyViews.Count - 1; i >= 0; i--)
        {
            m_toolStrip.Items.Insert(InsertButtonIndex, PrepareButton(i));
        }
    }

    /// <summary>
    /// A fresh drop-down is built on each rebuild. Item i selects view i, which the highlight logic
    /// in CurrentViewIndex depends on.
    /// </summary>
    void ViewDropDown()
    {
        ToolStripSplitButton toolStripButton = m_toolStrip.Items[DropDownButtonIndex] as ToolStripSplitButton;
        ToolStripDropDown    toolStripDropDown = new ToolStripDropDown();

        toolStripDropDown.Renderer = new ProfileToolStripRenderer();

        for (int i = 0; i < m_readOnlyViews.Count; i++)
        {
            ToolStripViewButton viewButton = PrepareButton(i);
            viewButton.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            toolStripDropDown.Items.Add(viewButton);
        }
        
        toolStripButton.DropDown  = toolStripDropDown;
        toolStripButton.Visible   = true;
        toolStripButton.ForeColor = Color.Black;

    }

    private ToolStripViewButton PrepareButton( int index )
    {
        ToolStripViewButton button = new ToolStripViewButton( index );

        button.DisplayStyle = ToolStripItemDisplayStyle.Image;
        // The icon is converted to a temporary bitmap, copied through an HBITMAP with a
        // transparent background, and the temporary bitmap is then disposed.
        Bitmap  tmp          = m_readOnlyViews[index].ViewIcon.ToBitmap();

        button.Image = Image.FromHbitmap(tmp.GetHbitmap(Color.Transparent));
        tmp.Dispose();
        button.ImageTransparentColor = Color.Blue;

        button.Text = m_readOnlyViews[index].ViewName;
        button.Click += new EventHandler(Event_ViewButton_Clicked);
        button.BackColor=SystemColors.Window;
        return button;
    }

    /// <summary>
    /// Repaints the current view, then reloads the same device and alias. Because the device is
    /// unchanged, the previous view index is reapplied to the new views.
    /// </summary>
    private void Event_LanguageChanged(NoArgs e)
    {
        if (m_currentViewIndex >=0 )
        {
            if (m_readOnlyViews != null)
            {
                m_readOnlyViews[m_currentViewIndex].Invalidate();
            }
        }

        SeedChanged(m_loadedDeviceInstance, m_loadedAlias);
    }

    private void Event_ProfileButtonStateTracker(ProfileButtonActivatedChanged args)
    {
        m_profileButtonState = args.Activated;
    }

    /// <summary>
    /// The first view whose Id matches exactly, using a culture-sensitive comparison, becomes
    /// current. With no match the selection stays as it is.
    /// </summary>
    private void Event_SetViewById(SetViewByIdArgs args)
    {
        if (m_readOnlyViews == null) return;
        for (int i = 0; i < m_readOnlyViews.Count; i++)
        {
            IProfileView profileView = m_readOnlyViews[i];
            if (profileView == null)
            {
                continue;
            }

            if (string.Compare(profileView.Id, args.Id) == 0)
            {
                CurrentViewIndex = i;
                return;
            }
        }
    }

    /// <summary>
    /// The new controller and profile are passed only to views created by later SeedChanged calls.
    /// Existing views keep the data they were given.
    /// </summary>
    private void Event_ControlDataChanged(NewProfileDataArgs args)
    {
        m_controller    = args.Controller;
        m_profile       = args.Profile;
    }

    /// <summary>
    /// Each button carries its own view index, so one handler serves every button.
    /// </summary>
    private void Event_ViewButton_Clicked(Object sender, EventArgs e)
    {
        ToolStripViewButton selectedButton = sender as ToolStripViewButton;
        if (selectedButton == null)
        {
            return;
        }
        CurrentViewIndex = selectedButton.ViewIndex;
    }
}
}
