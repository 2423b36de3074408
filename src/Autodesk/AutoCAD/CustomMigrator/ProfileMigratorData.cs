/*
 * Reads and writes a migration data file holding product identity, a table of environment
 * variables and a list of registry nodes. DataFile owns the data and the file name. Open and Save
 * hand a DataFileParser to a FileStream. The parser is an XmlSerializer subclass that swaps in a
 * custom reader and the hand-written writer below. Opening a file that does not exist creates it
 * at once by saving the current object.
 */
using System;
using System.Resources;
using System.Collections;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Globalization;

namespace Autodesk.AutoCAD.CustomMigrator
{
	/// <summary>
	/// FileName, set by Open or SaveAs, decides where Save writes.
	/// </summary>
	public class DataFile
	{
		/// <summary>
		/// True only while DataFileParser.Deserialize is filling this object; it is reset in a
		/// finally block even when reading throws.
		/// </summary>
		private bool _isParsing;
		private string _filename; 
		private string _productName;
		private string _productID;
		private string _productTag;
		private string _language;
		private string _culture;
		private string _version;
		private string _regRootKey;
		/// <summary>
		/// StringDictionary stores keys in lower case, so variable names are written back in lower
		/// case and names differing only by case collide.
		/// </summary>
		private StringDictionary _envVars;
		/// <summary>
		/// Save casts each element to MachineRegEntry, so only that type may be added.
		/// </summary>
		private ArrayList _regNodes;

		public bool IsParsing
		{ 
			get { return _isParsing; }
			set { _isParsing = value; }
		}
		public DataFile()
		{
			_regNodes = new ArrayList();
			_culture = CultureInfo.CurrentCulture.Name;
			_envVars = new StringDictionary();
		}
		/// <summary>
		/// With a missing file, Open saves this still-empty object, so the file exists once the
		/// constructor returns.
		/// </summary>
		public DataFile(string filename)
		{
			_regNodes = new ArrayList();
			_culture = CultureInfo.CurrentCulture.Name;
			_envVars = new StringDictionary();
			Open(filename);
		}
		public string FileName
		{
			get { return _filename; }
			internal set { _filename = value; }
		}
		public string ProductName
		{
			get { return _productName; }
			set { _productName = value; }
		}
		public string ProductID
		{
			get {return _productID;}
			set {_productID = value;}
		}
		public string ProductTag		{ 
			get { return _productTag; }
			set { _productTag = value; }
		}
		public string Language
		{
			get { return _language; }
			set { _language = value; }
		}
		public string Culture
		{
			get { return _culture; }
			set { _culture = value; }
		}
		public string Version
		{
			get { return _version; }
			set { _version = value; }
		}
		public string RegRootKey
		{
			get { return _regRootKey; }
			set { _regRootKey = value; }
		}
		public StringDictionary EnvVars
		{
			get { return _envVars; }
		}
		/// <summary>
		/// Copies only the identity fields; Culture, EnvVars and RegNodes are left untouched.
		/// </summary>
		public void SetProductInfo(ProductInfo prodInfo)
		{
			_productName = prodInfo.m_productName;
			_version = prodInfo.m_version;
			_productID = prodInfo.m_productId;
			_productTag = prodInfo.m_productTag;
			_language = prodInfo.m_languageTag;
			_regRootKey = prodInfo.m_regRootKey;
		}
        /// <summary>
        /// StringDictionary.Add throws ArgumentException for a key already present, so overlapping
        /// keys stop the copy partway through.
        /// </summary>
        public void SetSourceVariables(EnvVar srcEnvVar)
        {
            foreach (string key in srcEnvVar.GetKeys())
            {
                EnvVars.Add(key, srcEnvVar.GetValue(key));
            }
        }
		public ArrayList RegNodes { get { return _regNodes; } }

		/// <summary>
		/// Returns true after a successful read, or Save's result when the file was missing. I/O
		/// and access exceptions reach the caller after the stream is closed; FileShare.Read still
		/// lets other readers open the file.
		/// </summary>
		internal bool Open(string filename)
		{
			_filename = filename;
			if (!File.Exists(filename))
			{ 
				return Save();
			} 

			FileStream fs = null;
			try
			{
				fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
				DataFileParser dfp = new DataFileParser(this);
				dfp.Deserialize(fs);
			}
			catch (IOException ioe)
			{

				string ErrorMsg = "MSG_FileReadError";
				ErrorMsg = String.Format(ErrorMsg, System.IO.Path.GetFileName(this.FileName));
				throw ioe;
			}
			catch (UnauthorizedAccessException uae)
			{

				string ErrorMsg = "MSG_FileAccessError";
				ErrorMsg = String.Format(ErrorMsg, System.IO.Path.GetFileName(this.FileName));
				throw uae;
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
			return true;
		}

		/// <summary>
		/// FileMode.Create overwrites an existing file or creates a new one. Exceptions reach the
		/// caller and the stream is closed either way.
		/// </summary>
		public bool Save()
		{
			FileStream fs = null;
			try
			{
				fs = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.Read);
				DataFileParser dfp = new DataFileParser(this);
					dfp.Serialize(fs, this);
				return true;
			}
			catch (IOException ioe)
			{

				string ErrorMsg = "MSG_UnableToSaveFileIOError";
				ErrorMsg = String.Format(ErrorMsg, System.IO.Path.GetFileName(this.FileName));
				throw ioe;
			}
			catch (UnauthorizedAccessException uae)
			{

				string ErrorMsg = String.Empty;
				if (File.Exists(FileName))
				{
					ErrorMsg = "MSG_UnableToSaveFileWriteProtected";
					ErrorMsg = String.Format(ErrorMsg, System.IO.Path.GetFileName(this.FileName));
				}
				else
				{

					ErrorMsg = "MSG_UnableToCreateFileDirAccess";
					ErrorMsg = String.Format(ErrorMsg, FileName);
				}
				throw uae;
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// FileName changes before saving, so it stays changed even if Save throws, and later Save
		/// calls write to the new name.
		/// </summary>
		internal bool SaveAs(string filename)
		{
			FileName = filename;
			return Save();
		}
	}
	/// <summary>
	/// The base XmlSerializer's Deserialize and Serialize call CreateReader or CreateWriter and
	/// then these protected overrides. Reading fills the DataFile given to the constructor instead
	/// of creating a new one and returns that same instance.
	/// </summary>
	internal class DataFileParser : XmlSerializer
	{
		private DataFile _datafile;
		public DataFileParser(DataFile data)
		{
			_datafile = data;
		}
		
		protected override object Deserialize(XmlSerializationReader reader)
		{
			try
			{
				_datafile.IsParsing = true;
				((DataFileSerializationReader)reader).Read_DataFile(_datafile);
			}
			finally
			{ 
				_datafile.IsParsing = false;
			} 
			return _datafile;
		}

		protected override XmlSerializationReader CreateReader()
		{
			return new DataFileSerializationReader();
		}

		protected override void Serialize(object value, XmlSerializationWriter writer)
		{
			((DataFilelSerializationWriter)writer).Write_DataFile(value);
		}

		protected override XmlSerializationWriter CreateWriter()
		{
			return new DataFilelSerializationWriter();
		}
	}

    /// <summary>
    /// Writes the layout the reader expects: a document start and a fixed comment, then
    /// DataFileRoot containing ProductInfo followed by one RegistryNode per entry.
    /// </summary>
    internal class DataFilelSerializationWriter : XmlSerializationWriter
    {
        void NullStatement()
        {
        }

        protected override void InitCallbacks()
        {
        }

        /// <summary>
        /// A null object still produces the comment followed by an empty DataFileRoot tag.
        /// </summary>
        public void Write_DataFile(System.Object o)
        {
            this.WriteStartDocument();
            this.Writer.WriteComment("Cuix_edit_warning");
            if (o == null)
            {
                this.WriteEmptyTag("DataFileRoot");
                return;
            }
            this.TopLevelElement();
            this.Write1_DataFile("DataFileRoot", null, ((Autodesk.AutoCAD.CustomMigrator.DataFile)o), false);
        }

        void Write1_DataFile(string n, string ns, Autodesk.AutoCAD.CustomMigrator.DataFile o, bool isNullable)
        {
            if (o == null)
            {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            this.WriteStartElement(n, ns, o);
            this.WriteStartElement("ProductInfo");
            this.WriteElementString("RegistryRootKey", null, o.RegRootKey);
            this.WriteElementString("ProductName", null, o.ProductName);
            this.WriteElementString("Version", null, o.Version); 
            this.WriteElementString("ProductID", null, o.ProductID);
            this.WriteElementString("ProductTag", null, o.ProductTag); 
            this.WriteElementString("Language", null, o.Language);
            this.WriteElementString("CurrentCulture", null, o.Culture);
            // EnvironmentVariables is left out when the table is empty; otherwise each pair
            // becomes an EnvironmentVariable element with Key and Value children.
            if (o.EnvVars != null && o.EnvVars.Count > 0)
            {
                this.WriteStartElement("EnvironmentVariables");
                foreach (string envVar in o.EnvVars.Keys)
                {
                    Write9_EnvVar("EnvironmentVariable", null, envVar, o.EnvVars[envVar], false);
                }
                this.WriteEndElement();
            }
            this.WriteEndElement();
            // RegistryNode elements are siblings of ProductInfo and follow the list order.
            if (o.RegNodes != null)
            {
                for (int ia = 0; ia < ((System.Collections.ArrayList)o.RegNodes).Count; ia++)
                {
                    this.Write3_RegNode("RegistryNode", null, ((Autodesk.AutoCAD.CustomMigrator.MachineRegEntry)((System.Collections.ArrayList)o.RegNodes)[ia]), false);
                }
            }
            this.WriteEndElement(o);
        }

        void Write3_RegNode(string n, string ns, Autodesk.AutoCAD.CustomMigrator.MachineRegEntry o, bool isNullable)
        {
            if (o == null)
            {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            this.WriteStartElement(n, ns, o);
            this.WriteElementString("NodeName", null, o.NodeName);
            this.Write4_RegValues("Values", ns, o.Values, false);
            this.WriteEndElement(o);
        }

        /// <summary>
        /// The element kind follows the value's runtime type: int gives DWordValue, string gives
        /// StringValue and byte[] gives ByteValue; a value of any other type writes nothing. For
        /// example, a pair whose Value is 5 becomes a DWordValue whose Value text is "5".
        /// </summary>
        void Write4_RegValues(string n, string ns, Autodesk.AutoCAD.CustomMigrator.RegValuePairCollection o, bool isNullable)
        {
            if (o == null)
            {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            this.WriteStartElement(n, ns, o);
            for (int i = 0; i < o.Count; i++)
            {
                RegValuePair value = o[i];
                if (value.Value.GetType() == typeof(int))
                {
                    Write5_DWordValue("DWordValue", null, value, false);
                }
                else if (value.Value.GetType() == typeof(string))
                {
                    Write6_StringValue("StringValue", null, value, false);
                }
                else if (value.Value.GetType() == typeof(byte[]))
                {
                    Write7_ByteValue("ByteValue", null, value, false);
                }
            }
            this.WriteEndElement(o);
        }

        void Write5_DWordValue(string n, string ns, RegValuePair o, bool isNullable)
        {
            if (o == null)
            {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            this.WriteStartElement(n, ns, o);
            this.WriteElementString("Name", ns, o.Name);
            // XmlConvert formats the number with culture-independent rules.
            this.WriteElementString("Value", ns, System.Xml.XmlConvert.ToString((int)o.Value));
            // The Files list is written only when it has entries.
            if (o.Files != null && o.Files.Count > 0)
            {
                this.Write8_RegValueFiles("Files", ns, o.Files, false);
            }
            this.WriteEndElement(o);
        }

        void Write6_StringValue(string n, string ns, RegValuePair o, bool isNullable)
        {
            if (o == null)
            {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            this.WriteStartElement(n, ns, o);
            this.WriteElementString("Name", ns, o.Name);
            this.WriteElementString("Value", ns, (string)o.Value);
            if (o.Files != null && o.Files.Count > 0)
            {
                this.Write8_RegValueFiles("Files", ns, o.Files, false);
            }
            this.WriteEndElement(o);
        }

        void Write7_ByteValue(string n, string ns, RegValuePair o, bool isNullable)
        {
            if (o == null)
            {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            this.WriteStartElement(n, ns, o);
            this.WriteElementString("Name", o.Name);
            // Unlike the other kinds, the byte content is written between an explicit start and
            // end element.
            this.WriteStartElement("Value", ns, o.Value);
            this.WriteValue((System.Byte[])o.Value);
            this.WriteEndElement(o.Value);
            if (o.Files != null && o.Files.Count > 0)
            {
                this.Write8_RegValueFiles("Files", ns, o.Files, false);
            }
            this.WriteEndElement(o);
        }

        void Write8_RegValueFiles(string n, string ns, System.Collections.Specialized.StringCollection o, bool isNullable)
        {
            if (o == null)
            {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            this.WriteStartElement(n, ns, o);
            foreach (string file in o)
            {
                this.WriteElementString("FileName", file);
            }
            this.WriteEndElement(o);
        }

        /// <summary>
        /// A null key writes nothing, because the only caller passes isNullable as false.
        /// </summary>
        void Write9_EnvVar(string n, string ns, string key, string value, bool isNullable)
        {
            if (key == null)
            {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            this.WriteStartElement(n, ns, key);
            this.WriteElementString("Key", key);
            this.WriteElementString("Value", value);
            this.WriteEndElement(key);
        }
    }
}
