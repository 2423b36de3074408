/*
 * Reads a migration data file's XML into a DataFile object that the caller supplies. The file
 * holds product settings, environment variables and saved registry nodes with their typed values
 * and file lists. Read_DataFile is the entry point. It descends through one private Read method
 * per element, and each method consumes its element from start tag to end tag and passes
 * unexpected children to the base class's unknown-node handling. Element names are compared by
 * object reference against strings that InitIDs interns in the reader's NameTable, so those fields
 * must be filled from the same reader before any Read method runs.
 */
namespace Autodesk.AutoCAD.CustomMigrator {
    using System.Xml.Serialization;
    using System;
    using System.Xml;
    using System.Xml.Schema;
    
    
    ///<remarks/>
    internal class DataFileSerializationReader : System.Xml.Serialization.XmlSerializationReader {
        
        /// <remarks/>
        private string id1_DataFileRoot;
        
        /// <remarks/>
        private string id2_RegistryNode;
        
        /// <remarks/>
        private string id8_ProductInfo;
        
        /// <remarks/>
        private string id9_RegistryRootKey;
        
        /// <remarks/>
        private string id10_ProductName;
        
        /// <remarks/>
        private string id11_ProductID;
        
        /// <remarks/>
        private string id12_ProductTag;
        
        /// <remarks/>
        private string id13_Language;
        
        /// <remarks/>
        private string id14_CurrentCulture;
        
        /// <remarks/>
        private string id15_RoamableRootFolder;
        
        /// <remarks/>
        private string id16_LocalRootFolder;
        
        /// <remarks/>
        private string id17_InstallDir;
        
        /// <remarks/>
        private string id18_AllUsersRootFolder;
        
        /// <remarks/>
        private string id19_NodeName;
        
        /// <remarks/>
        private string id20_Values;
        
        /// <remarks/>
        private string id21_DWordValue;
        
        /// <remarks/>
        private string id22_StringValue;
        
        /// <remarks/>
        private string id23_ByteValue;
        
        /// <remarks/>
        private string id24_Name;
        
        /// <remarks/>
        private string id25_Value;
        
        /// <remarks/>
        private string id26_Files;
        
        /// <remarks/>
        private string id27_FileName;
        
        /// <remarks/>
        private string id28_Version;
        
        /// <remarks/>
        private string id29_EnvironmentVariables;
        
        /// <remarks/>
        private string id30_EnvironmentVariable;
        
        /// <remarks/>
        private string id31_Key;
        
        /// <summary>
        /// Adds each element name to the reader's NameTable and keeps the returned instance. A name
        /// table returns the same string object for equal names, so later LocalName values from
        /// this reader can be matched with a reference comparison instead of a character
        /// comparison. A name missing here would never match, and its element would fall through to
        /// unknown-node handling.
        /// </summary>
        protected override void InitIDs() {
            this.id1_DataFileRoot = this.Reader.NameTable.Add("DataFileRoot");
            this.id2_RegistryNode = this.Reader.NameTable.Add("RegistryNode");
            this.id8_ProductInfo = this.Reader.NameTable.Add("ProductInfo");
            this.id9_RegistryRootKey = this.Reader.NameTable.Add("RegistryRootKey");
            this.id10_ProductName = this.Reader.NameTable.Add("ProductName");
            this.id11_ProductID = this.Reader.NameTable.Add("ProductID");
            this.id12_ProductTag = this.Reader.NameTable.Add("ProductTag");
            this.id13_Language = this.Reader.NameTable.Add("Language");
            this.id14_CurrentCulture = this.Reader.NameTable.Add("CurrentCulture");
            this.id15_RoamableRootFolder = this.Reader.NameTable.Add("RoamableRootFolder");
            this.id16_LocalRootFolder = this.Reader.NameTable.Add("LocalRootFolder");
            this.id17_InstallDir = this.Reader.NameTable.Add("InstallDir");
            this.id18_AllUsersRootFolder = this.Reader.NameTable.Add("AllUsersRootFolder");
            this.id19_NodeName = this.Reader.NameTable.Add("NodeName");
            this.id20_Values = this.Reader.NameTable.Add("Values");
            this.id21_DWordValue = this.Reader.NameTable.Add("DWordValue");
            this.id22_StringValue = this.Reader.NameTable.Add("StringValue");
            this.id23_ByteValue = this.Reader.NameTable.Add("ByteValue");
            this.id24_Name = this.Reader.NameTable.Add("Name");
            this.id25_Value = this.Reader.NameTable.Add("Value");
            this.id26_Files = this.Reader.NameTable.Add("Files");
            this.id27_FileName = this.Reader.NameTable.Add("FileName");
            this.id28_Version = this.Reader.NameTable.Add("Version");
            this.id29_EnvironmentVariables = this.Reader.NameTable.Add("EnvironmentVariables");
            this.id30_EnvironmentVariable = this.Reader.NameTable.Add("EnvironmentVariable");
            this.id31_Key = this.Reader.NameTable.Add("Key");
        }
        
        /// <summary>
        /// Empty step taken when an xsi:type check passes or finds no attribute; it has no effect.
        /// </summary>
        private void NullStatement() {
        }
        
        /// <summary>
        /// No read callbacks are registered, so only the Read methods below fill objects.
        /// </summary>
        protected override void InitCallbacks() {
        }
        
        /// <remarks/>
        public void Read_DataFile(DataFile o) {
            // Skips whitespace, comments and processing instructions so that the check below sees
            // the first real node.
            this.Reader.MoveToContent();
            if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                // The document element must be named DataFileRoot; any other element name throws
                // instead of leaving the DataFile partly filled.
                if (((object)(this.Reader.LocalName) != (object)(this.id1_DataFileRoot))) {
                    throw this.CreateUnknownNodeException();
                }
                else {
                    this.Read1_DataFile(o, false, true);
                }
            }
            else {
                // A first node that is not an element goes to unknown-node handling, and the
                // DataFile is left as it was.
                this.UnknownNode(null);
            }
        }
        
        /// <remarks/>
        private void Read1_DataFile(DataFile o, bool isNullable, bool checkType) {
            // Every caller in this class passes isNullable false, so ReadNull is not consulted and
            // xsi:nil is not honoured.
            if ((isNullable && this.ReadNull())) {
                return;
            }
            if (checkType) {
                // An xsi:type attribute, if present, must name DataFileRoot; without the attribute
                // the check passes.
                System.Xml.XmlQualifiedName t = this.GetXsiType();
                if (((t != null) 
                            && ((object)(t.Name) != (object)(this.id1_DataFileRoot)))) {
                    throw this.CreateUnknownTypeException(t);
                }
                else {
                    this.NullStatement();
                }
            }
            // Puts the reader back on the element node so that IsEmptyElement describes the
            // element and not one of its attributes.
            this.Reader.MoveToElement();
            // A self-closing root is consumed whole, and the DataFile gets no product data and no
            // registry nodes.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            // Children are read until the root's end tag. ProductInfo and RegistryNode may come in
            // any order and any number of times. Each branch either reads or hands off the current
            // node, which moves the reader forward and lets the loop end.
            while ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement)) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // ProductInfo fills scalar fields of o directly, while each RegistryNode adds
                    // a new entry to o.RegNodes.
                    if (((object)(this.Reader.LocalName) == (object)(this.id8_ProductInfo))) {
                        this.Read2_ProductInfo(o, false, true);
                    }
                    else {
                        if (((object)(this.Reader.LocalName) == (object)(this.id2_RegistryNode))) {
                            this.Read3_RegistryNode(o, false, true);
                        }
                        else {
                            this.UnknownNode((object)o);
                        }
                    }
                }
                else {
                    this.UnknownNode((object)o);
                }
                this.Reader.MoveToContent();
            }
            // Consumes the root's end tag, leaving the reader after the document element.
            this.ReadEndElement();
        }
        
        /// <remarks/>
        private void Read2_ProductInfo(DataFile df, bool isNullable, bool checkType) {
            if ((isNullable && this.ReadNull())) {
                return;
            }
            if (checkType) {
                System.Xml.XmlQualifiedName t = this.GetXsiType();
                if (((t != null) 
                            && ((object)(t.Name) != (object)(this.id8_ProductInfo)))) {
                    throw this.CreateUnknownTypeException(t);
                }
                else {
                    this.NullStatement();
                }
            }
            // One flag per scalar child keeps only the first occurrence of each. Indexes 0 to 5
            // and 7 stand for RegistryRootKey, ProductName, ProductID, ProductTag, Language,
            // CurrentCulture and Version. Index 6 guards EnvironmentVariables and stays false, so
            // every EnvironmentVariables element present is read into df.EnvVars.
            bool[] paramsRead = new bool[8];
            this.Reader.MoveToElement();
            // An empty ProductInfo element leaves every product field of df unchanged.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            while ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement)) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // With two ProductName children, for example, the first sets df.ProductName
                    // and its flag, and the second fails its test and goes to UnknownNode. Some
                    // element names differ from their target fields: RegistryRootKey fills
                    // RegRootKey and CurrentCulture fills Culture.
                    if ((paramsRead[0] == false) 
                                && ((object)(this.Reader.LocalName) == (object)(this.id9_RegistryRootKey))) {
                        // ReadElementString takes the text of a text-only element and leaves the
                        // reader after its end tag; an element with child elements makes it throw.
                        df.RegRootKey = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        if ((paramsRead[1] == false) 
                                    && ((object)(this.Reader.LocalName) == (object)(this.id10_ProductName))) {
                            df.ProductName = this.Reader.ReadElementString();
                            paramsRead[1] = true;
                        }
                        else {
                            if ((paramsRead[7] == false) 
                                        && ((object)(this.Reader.LocalName) == (object)(this.id28_Version))) {
                                df.Version = this.Reader.ReadElementString();
                                paramsRead[7] = true;
                            }
                            else {
                                if ((paramsRead[2] == false) 
                                            && ((object)(this.Reader.LocalName) == (object)(this.id11_ProductID))) {
                                    df.ProductID = this.Reader.ReadElementString();
                                    paramsRead[2] = true;
                                }
                                else {
                                    if ((paramsRead[3] == false) 
                                                && ((object)(this.Reader.LocalName) == (object)(this.id12_ProductTag))) {
                                        df.ProductTag = this.Reader.ReadElementString();
                                        paramsRead[3] = true;
                                    }
                                    else {
                                        if ((paramsRead[4] == false) 
                                                    && ((object)(this.Reader.LocalName) == (object)(this.id13_Language))) {
                                            df.Language = this.Reader.ReadElementString();
                                            paramsRead[4] = true;
                                        }
                                        else {
                                            if ((paramsRead[5] == false) 
                                                        && ((object)(this.Reader.LocalName) == (object)(this.id14_CurrentCulture))) {
                                                df.Culture = this.Reader.ReadElementString();
                                                paramsRead[5] = true;
                                            }
                                            else {
                                                if ((paramsRead[6] == false) 
                                                            && ((object)(this.Reader.LocalName) == (object)(this.id29_EnvironmentVariables))) {
                                                    // The whole EnvironmentVariables block is read by
                                                    // Read9_EnvVars, which leaves the reader after its
                                                    // end tag.
                                                    this.Read9_EnvVars(df, false, true);
                                                }
                                                else {
                                                    this.UnknownNode((object)df);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    this.UnknownNode((object)df);
                }
                this.Reader.MoveToContent();
            }
            // Consumes ProductInfo's end tag so that the caller's loop resumes at the next
            // sibling.
            this.ReadEndElement();
        }
        
        /// <remarks/>
        private void Read3_RegistryNode(DataFile df, bool isNullable, bool checkType) {
            if ((isNullable && this.ReadNull())) {
                return;
            }
            if (checkType) {
                System.Xml.XmlQualifiedName t = this.GetXsiType();
                if (((t != null) 
                            && ((object)(t.Name) != (object)(this.id2_RegistryNode)))) {
                    throw this.CreateUnknownTypeException(t);
                }
                else {
                    this.NullStatement();
                }
            }
            // The entry is created and appended before the emptiness check, so even an empty
            // RegistryNode element adds a MachineRegEntry with no name and no values. The
            // parameterless constructor leaves NodeName unset and eType set to SubNode.
            MachineRegEntry r = new MachineRegEntry();
            df.RegNodes.Add(r);;
            bool[] paramsRead = new bool[2];
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            while ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement)) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Only the first NodeName is kept. Values blocks carry no flag, so several of
                    // them all add to the same entry's Values list.
                    if ((paramsRead[0] == false) 
                                && ((object)(this.Reader.LocalName) == (object)(this.id19_NodeName))) {
                        r.NodeName = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        if (((object)(this.Reader.LocalName) == (object)(this.id20_Values))) {
                            // The entry r is passed on, so values land in this node's list rather
                            // than anywhere in df.
                            this.Read4_Values(r, false, true);
                        }
                        else {
                            // Unknown children are reported against df, not against the entry
                            // being built.
                            this.UnknownNode((object)df);
                        }
                    }
                }
                else {
                    this.UnknownNode((object)df);
                }
                this.Reader.MoveToContent();
            }
            this.ReadEndElement();
        }
        
        /// <remarks/>
        private void Read9_EnvVars(DataFile df, bool isNullable, bool checkType) {
            if ((isNullable && this.ReadNull())) {
                return;
            }
            if (checkType) {
                System.Xml.XmlQualifiedName t = this.GetXsiType();
                if (((t != null) 
                            && ((object)(t.Name) != (object)(this.id29_EnvironmentVariables)))) {
                    throw this.CreateUnknownTypeException(t);
                }
                else {
                    this.NullStatement();
                }
            }
            // An empty EnvironmentVariables element adds no variables.
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            while ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement)) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each EnvironmentVariable child is handled by Read10_EnvVar, which adds its
                    // pair straight to df.EnvVars.
                    if (((object)(this.Reader.LocalName) == (object)(this.id30_EnvironmentVariable))) {
                        this.Read10_EnvVar(df, false, true);
                    }
                    else {
                        this.UnknownNode((object)df);
                    }
                }
                else {
                    this.UnknownNode((object)df);
                }
                this.Reader.MoveToContent();
            }
            this.ReadEndElement();
        }
        
        /// <remarks/>
        private void Read10_EnvVar(DataFile df, bool isNullable, bool checkType) {
            if ((isNullable && this.ReadNull())) {
                return;
            }
            if (checkType) {
                System.Xml.XmlQualifiedName t = this.GetXsiType();
                if (((t != null) 
                            && ((object)(t.Name) != (object)(this.id30_EnvironmentVariable)))) {
                    throw this.CreateUnknownTypeException(t);
                }
                else {
                    this.NullStatement();
                }
            }
            // Two flags keep only the first Key and the first Value; a repeated one goes to
            // UnknownNode.
            bool[] paramsRead = new bool[2];
            this.Reader.MoveToElement();
            // An empty EnvironmentVariable element returns before anything is added, so it
            // contributes no pair.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
			// These defaults apply when a child is missing: an element holding only Key X adds X
			// with an empty value, and one holding only a Value adds that value under an empty
			// key.
			string strKey = String.Empty;
			string strValue = String.Empty;
			
            while ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement)) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((paramsRead[0] == false) 
                                && ((object)(this.Reader.LocalName) == (object)(this.id31_Key))) {
                        strKey = this.Reader.ReadElementString();
                        
                        paramsRead[0] = true;
                    }
                    else {
                        if ((paramsRead[1] == false) 
                                    && ((object)(this.Reader.LocalName) == (object)(this.id25_Value))) {
                            strValue = this.Reader.ReadElementString();
                            
                            paramsRead[1] = true;
                        }
                        else {
							this.UnknownNode((object)df);
                        }
                    }
                }
                else {
                    this.UnknownNode((object)df);
                }
                this.Reader.MoveToContent();
            }
            this.ReadEndElement();
            // The pair is added only after the end tag is consumed, once both children have had
            // their chance to be read.
            df.EnvVars.Add(strKey, strValue);
        }
        
        /// <remarks/>
        private void Read4_Values(MachineRegEntry mre, bool isNullable, bool checkType) {
            if ((isNullable && this.ReadNull())) {
                return;
            }
            if (checkType) {
                System.Xml.XmlQualifiedName t = this.GetXsiType();
                if (((t != null) 
                            && ((object)(t.Name) != (object)(this.id20_Values)))) {
                    throw this.CreateUnknownTypeException(t);
                }
                else {
                    this.NullStatement();
                }
            }
            // paramsRead is only tested here and stays false, so every DWordValue, StringValue and
            // ByteValue child is read.
            bool[] paramsRead = new bool[2];
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            while ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement)) {
                // A fresh RegValuePair is created on each pass and appended to mre.Values after
                // the child is read, so the values keep document order. The child's element name
                // chooses the reader and therefore the runtime type of Value. For example, a
                // StringValue followed by a DWordValue yields two pairs, the first holding a
                // string and the second an int.
                RegValuePair rvp = new RegValuePair();
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((paramsRead[0] == false) 
                                && ((object)(this.Reader.LocalName) == (object)(this.id21_DWordValue))) {
                        this.Read5_DWordValue(rvp, false, true);
                    }
                    else {
                        if (((object)(this.Reader.LocalName) == (object)(this.id22_StringValue))) {
                            this.Read6_StringValue(rvp, false, true);
                        }
                        else {
                            if (((object)(this.Reader.LocalName) == (object)(this.id23_ByteValue))) {
                                this.Read7_ByteValue(rvp, false, true);
                            }
                            else {
                                this.UnknownNode((object)rvp);
                            }
                        }
                    }
                }
                else {
                    this.UnknownNode((object)rvp);
                }
                mre.Values.Add(rvp);
                this.Reader.MoveToContent();
            }
            this.ReadEndElement();
        }
        
        /// <remarks/>
        private void Read5_DWordValue(RegValuePair rvp, bool isNullable, bool checkType) {
            if ((isNullable && this.ReadNull())) {
                return;
            }
            if (checkType) {
                System.Xml.XmlQualifiedName t = this.GetXsiType();
                if (((t != null) 
                            && ((object)(t.Name) != (object)(this.id21_DWordValue)))) {
                    throw this.CreateUnknownTypeException(t);
                }
                else {
                    this.NullStatement();
                }
            }
            // Only the first Name and the first Value are kept; Files children carry no flag.
            bool[] paramsRead = new bool[2];
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            while ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement)) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((paramsRead[0] == false) 
                                && ((object)(this.Reader.LocalName) == (object)(this.id24_Name))) {
                        rvp.Name = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        if ((paramsRead[1] == false) 
                                    && ((object)(this.Reader.LocalName) == (object)(this.id25_Value))) {
                            // The content is parsed as an xs:int, so text such as 12 gives the int
                            // 12, while text that is not an integer, or lies outside the Int32
                            // range, makes the reader throw.
                            rvp.Value = this.Reader.ReadElementContentAsInt();
                            paramsRead[1] = true;
                        }
                        else {
                            // Files may appear beside Name and Value, and several Files children
                            // all add to the same rvp.Files.
                            if (((object)(this.Reader.LocalName) == (object)(this.id26_Files))) {
                                this.Read8_Files(rvp, false, true);
                            }
                            else {
                                this.UnknownNode((object)rvp);
                            }
                        }
                    }
                }
                else {
                    this.UnknownNode((object)rvp);
                }
                this.Reader.MoveToContent();
            }
            this.ReadEndElement();
        }
        
        /// <remarks/>
        private void Read6_StringValue(RegValuePair rvp, bool isNullable, bool checkType) {
            if ((isNullable && this.ReadNull())) {
                return;
            }
            if (checkType) {
                System.Xml.XmlQualifiedName t = this.GetXsiType();
                if (((t != null) 
                            && ((object)(t.Name) != (object)(this.id22_StringValue)))) {
                    throw this.CreateUnknownTypeException(t);
                }
                else {
                    this.NullStatement();
                }
            }
            bool[] paramsRead = new bool[2];
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            while ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement)) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((paramsRead[0] == false) 
                                && ((object)(this.Reader.LocalName) == (object)(this.id24_Name))) {
                        rvp.Name = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        if ((paramsRead[1] == false) 
                                    && ((object)(this.Reader.LocalName) == (object)(this.id25_Value))) {
                            // The text is stored unchanged as a string, so Value here holds a
                            // string rather than the int of a DWordValue.
                            rvp.Value = this.Reader.ReadElementString();
                            paramsRead[1] = true;
                        }
                        else {
                            if (((object)(this.Reader.LocalName) == (object)(this.id26_Files))) {
                                this.Read8_Files(rvp, false, true);
                            }
                            else {
                                this.UnknownNode((object)rvp);
                            }
                        }
                    }
                }
                else {
                    this.UnknownNode((object)rvp);
                }
                this.Reader.MoveToContent();
            }
            this.ReadEndElement();
        }
        
        /// <remarks/>
        private void Read7_ByteValue(RegValuePair rvp, bool isNullable, bool checkType) {
            if ((isNullable && this.ReadNull())) {
                return;
            }
            if (checkType) {
                System.Xml.XmlQualifiedName t = this.GetXsiType();
                if (((t != null) 
                            && ((object)(t.Name) != (object)(this.id23_ByteValue)))) {
                    throw this.CreateUnknownTypeException(t);
                }
                else {
                    this.NullStatement();
                }
            }
            bool[] paramsRead = new bool[2];
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            while ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement)) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((paramsRead[0] == false) 
                                && ((object)(this.Reader.LocalName) == (object)(this.id24_Name))) {
                        rvp.Name = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        // Text that is not valid Base64 makes Convert.FromBase64String throw a
                        // FormatException, which ends the whole read.
                        if ((paramsRead[1] == false) 
                                    && ((object)(this.Reader.LocalName) == (object)(this.id25_Value))) {
                            // The whole element is read, so the reader moves past its end tag and
                            // the value holds exactly the decoded bytes.
                            rvp.Value = System.Convert.FromBase64String(this.Reader.ReadElementString());
                            paramsRead[1] = true;
                        }
                        else {
                            if (((object)(this.Reader.LocalName) == (object)(this.id26_Files))) {
                                this.Read8_Files(rvp, false, true);
                            }
                            else {
                                this.UnknownNode((object)rvp);
                            }
                        }
                    }
                }
                else {
                    this.UnknownNode((object)rvp);
                }
                this.Reader.MoveToContent();
            }
            this.ReadEndElement();
        }
        
        /// <remarks/>
        private void Read8_Files(RegValuePair rvp, bool isNullable, bool checkType) {
            if ((isNullable && this.ReadNull())) {
                return;
            }
            if (checkType) {
                System.Xml.XmlQualifiedName t = this.GetXsiType();
                if (((t != null) 
                            && ((object)(t.Name) != (object)(this.id26_Files)))) {
                    throw this.CreateUnknownTypeException(t);
                }
                else {
                    this.NullStatement();
                }
            }
            this.Reader.MoveToElement();
            // An empty Files element adds no names.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            while ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement)) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each FileName element's text is appended to rvp.Files in document order; any
                    // other child goes to UnknownNode.
                    if (((object)(this.Reader.LocalName) == (object)(this.id27_FileName))) {
                        rvp.Files.Add(this.Reader.ReadElementString());
                    }
                    else {
                        this.UnknownNode((object)rvp);
                    }
                }
                else {
                    this.UnknownNode((object)rvp);
                }
                this.Reader.MoveToContent();
            }
            // Consumes the Files end tag so that the value reader's loop continues with the next
            // sibling.
            this.ReadEndElement();
        }
    }
}
