namespace SaiDoc
{
	using System;
	using System.Windows.Forms;

	/// <summary>The file a document is kept in, and whether it has unsaved changes.</summary>
	public class DocTitle
	{
		public string	Path { get; set; }
		public bool		IsDirty { get; set; }

		public bool		HasTitle
		{
			get { return !string.IsNullOrEmpty(this.Path); }
		}
	}

	/// <summary>Reads and writes a document's file.</summary>
	public class DocFile
	{
		private readonly Document m_document;

		internal DocFile(Document document)
		{
			this.m_document = document;
		}

		/// <summary>
		/// Reads the file; when it can't be read, shows why and leaves the document as it was.
		/// </summary>
		public void		Open(string path)
		{
			try
			{
				this.m_document.Read(path);
			}
			catch (Exception e)
			{
				MessageBox.Show(this.m_document.Owner, e.Message, ProfileEditorForms.Localize.Profile, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			this.m_document.Title.Path = path;
			this.m_document.Title.IsDirty = false;
		}

		public void		Save(string path)
		{
			this.m_document.Write(path);
			this.m_document.Title.Path = path;
			this.m_document.Title.IsDirty = false;
		}
	}

	/// <summary>
	/// A document edited by the program, kept in one file; DocFileOps runs its new, open, save
	/// and close commands.
	/// </summary>
	public abstract class Document
	{
		protected Document()
		{
			this.Title = new DocTitle();
			this.File = new DocFile(this);
		}

		public DocTitle			Title { get; private set; }
		public DocFile			File { get; private set; }

		/// <summary>The window that owns the document's dialogs.</summary>
		public IWin32Window		Owner { get; set; }
		public string			InitialDirectory { get; set; }
		public abstract string	FileFilter { get; }
		public abstract string	DefaultExtension { get; }

		/// <summary>Makes new, empty document data.</summary>
		protected internal abstract void	NewData();
		protected internal abstract void	Read(string path);
		protected internal abstract void	Write(string path);

		/// <summary>New document data was made or read.</summary>
		public virtual void		OnNewDoc()
		{
		}

		/// <summary>The document is about to be saved to that file.</summary>
		public virtual void		OnSavingDoc(string path)
		{
		}
	}
}
