namespace SaiNode
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Xml;

	/// <summary>
	/// A node of a document tree: a tag, attributes and child nodes. It is read and written as
	/// XML, one element per node with the tag as the element name; a known tag makes the node of
	/// its Schema.SD class.
	/// </summary>
	public class Base : IEnumerable
	{
		private readonly Dictionary<string, string>	m_attributes = new Dictionary<string, string>();
		private readonly List<Base>					m_children = new List<Base>();

		public Base(string tag)
		{
			this.Tag = tag;
		}

		public string			Tag { get; private set; }

		public IList<Base>		Children
		{
			get { return this.m_children.AsReadOnly(); }
		}

		/// <summary>
		/// A new node of the class that the tag names, or a plain node for an unknown tag.
		/// </summary>
		public static Base		Create(string tag)
		{
			return SaiNode.Schema.SD.Schema.Create(tag) ?? new Base(tag);
		}

		public IEnumerator		GetEnumerator()
		{
			return this.m_children.GetEnumerator();
		}

		public void				Add(Base child)
		{
			this.m_children.Add(child);
		}

		/// <summary>
		/// This node, or the first node below it in document order, with the given tag; null when
		/// there is none.
		/// </summary>
		public Base				FindChildRecursive(string tag)
		{
			if (this.Tag == tag)
				return this;

			foreach (Base child in this.m_children)
			{
				Base found = child.FindChildRecursive(tag);
				if (found != null)
					return found;
			}
			return null;
		}

		protected string		GetAttribute(string name)
		{
			string value;
			return this.m_attributes.TryGetValue(name, out value) ? value : null;
		}

		protected void			SetAttribute(string name, string value)
		{
			if (value == null)
				this.m_attributes.Remove(name);
			else
				this.m_attributes[name] = value;
		}

		protected uint			GetUInt(string name)
		{
			uint value;
			return uint.TryParse(this.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		protected void			SetUInt(string name, uint value)
		{
			this.SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
		}

		protected int			GetInt(string name)
		{
			int value;
			return int.TryParse(this.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		protected void			SetInt(string name, int value)
		{
			this.SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
		}

		protected bool			GetBool(string name)
		{
			return string.Equals(this.GetAttribute(name), "true", StringComparison.OrdinalIgnoreCase);
		}

		protected void			SetBool(string name, bool value)
		{
			this.SetAttribute(name, value ? "true" : "false");
		}

		/// <summary>
		/// A deep copy of this node and everything below it.
		/// </summary>
		public Base				Clone()
		{
			Base copy = Create(this.Tag);
			foreach (KeyValuePair<string, string> attribute in this.m_attributes)
				copy.m_attributes[attribute.Key] = attribute.Value;
			foreach (Base child in this.m_children)
				copy.Add(child.Clone());
			return copy;
		}

		public static Base		Read(XmlElement element)
		{
			Base node = Create(element.Name);
			foreach (XmlAttribute attribute in element.Attributes)
				node.m_attributes[attribute.Name] = attribute.Value;
			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement childElement = child as XmlElement;
				if (childElement != null)
					node.Add(Read(childElement));
			}
			return node;
		}

		public void				Write(XmlWriter writer)
		{
			writer.WriteStartElement(this.Tag);
			foreach (KeyValuePair<string, string> attribute in this.m_attributes)
				writer.WriteAttributeString(attribute.Key, attribute.Value);
			foreach (Base child in this.m_children)
				child.Write(writer);
			writer.WriteEndElement();
		}
	}
}
