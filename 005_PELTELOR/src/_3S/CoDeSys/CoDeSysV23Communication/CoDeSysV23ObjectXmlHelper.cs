using System;
using System.Xml;
using System.Text;
using _3S.CoDeSys.DeviceObject;



namespace PELTELOR.ElreVia.GarnoRen
{
	#region CoDeSysV23ObjectXmlHelper


	/// <summary>
	/// Helperclass for some code generation of Objects used in CoDeSysV2.3.
	/// </summary>
	public static class CoDeSysV23ObjectXmlHelper
	{
		/// <summary>
		/// Generate xml description for GVL.
		/// </summary>
		/// <param name="stName">Name of the GlobalVariableList.</param>
		/// <param name="stPath">Path of GlobalVariableList in treeview</param>
		/// <param name="stCData">Content of GlobalVariableList</param>
		/// <param name="stAccessLevels">Accessrights for GlobalVariableList e.g. ""READ|WRITE|INSERT|DELETE""</param>
		/// <returns>String with xml description of GlobalVariableList.</returns>
		/// <exception>
		/// System.Exception - any other error
		/// </exception>
		public static string GenerateGVLXML(string stName, string stPath, string stCData, string stAccessLevels)
		{
			// Every failure inside this block is rethrown as a plain System.Exception, so callers
			// lose the original type and message.
			try
			{
				// The writer reports ISO-8859-1, so the XML declaration names that encoding; the
				// result is still a .NET string, and characters outside Latin-1 are not converted
				// here.
				StringWriterWithEncoding stringWriter = new StringWriterWithEncoding(Encoding.GetEncoding("iso-8859-1"));			
				XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);

				xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.WriteStartDocument();
				xmlTextWriter.WriteStartElement("gvl");

				// The accesslevels element is omitted entirely when no levels are given, while
				// path and name are always written, even if they are empty.
				if (stAccessLevels != null && stAccessLevels != string.Empty)
				{
					xmlTextWriter.WriteStartElement("accesslevels");
					xmlTextWriter.WriteString(stAccessLevels);
					xmlTextWriter.WriteEndElement();
				}

				xmlTextWriter.WriteStartElement("path");
				if (stPath != null && stPath != string.Empty)
					xmlTextWriter.WriteString(stPath);
				xmlTextWriter.WriteEndElement();

				xmlTextWriter.WriteStartElement("name");
				if (stName != null && stName != string.Empty)
					xmlTextWriter.WriteString(stName);
				xmlTextWriter.WriteEndElement();

				xmlTextWriter.WriteStartElement("flags");
				// The same flag value 2048 is written for GVL, DUT and POU descriptions.
				xmlTextWriter.WriteValue(2048);
				xmlTextWriter.WriteEndElement();

				xmlTextWriter.WriteStartElement("interface");
				// With no content the interface element stays empty rather than holding an empty
				// CDATA section.
				if (stCData != null && stCData != string.Empty)		
					xmlTextWriter.WriteCData(stCData);
				xmlTextWriter.WriteEndElement(); 

				// The file-name, file-time and exp-imp elements are fixed values; they are written
				// only for a GVL, never for a DUT or POU.
				xmlTextWriter.WriteStartElement("file-name");		
				xmlTextWriter.WriteCData(string.Empty);		
				xmlTextWriter.WriteEndElement(); 

				xmlTextWriter.WriteStartElement("file-time");		
				xmlTextWriter.WriteValue(0);		
				xmlTextWriter.WriteEndElement(); 

				xmlTextWriter.WriteStartElement("exp-imp");		
				xmlTextWriter.WriteString("false");		
				xmlTextWriter.WriteEndElement();

				// Closes gvl; WriteEndDocument would also close any open elements, but the
				// explicit close keeps the nesting visible.
				xmlTextWriter.WriteEndElement(); //Closing gvl Element
				
				xmlTextWriter.WriteEndDocument();
				xmlTextWriter.Flush();
				// Closing the XmlTextWriter also closes the underlying StringWriter; ToString
				// still works on a closed StringWriter.
				xmlTextWriter.Close();

				stringWriter.Flush();

				return stringWriter.ToString();
			}
			catch
			{
				throw new System.Exception();
			}
		}


		/// <summary>
		/// Generate xml description for Struct.
		/// </summary>
		/// <param name="stName">Name of the Struct.</param>
		/// <param name="stPath">Path of Struct in treeview</param>
		/// <param name="stCData">Content of Struct</param>
		/// <param name="stAccessLevels">Accessrights for Struct e.g. ""READ|WRITE|INSERT|DELETE""</param>
		/// <returns>String with xml description of Struct.</returns>
		/// <exception>
		/// System.Exception - any other error
		/// </exception>
		public static string GenerateStructXML(string stName, string stPath, string stCData, string stAccessLevels)
		{
			try
			{
				// Same layout as the GVL description, with root dut and without the file and
				// exp-imp elements.
				StringWriterWithEncoding stringWriter = new StringWriterWithEncoding(Encoding.GetEncoding("iso-8859-1"));			
				XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);

				xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.WriteStartDocument();
				xmlTextWriter.WriteStartElement("dut");

				if (stAccessLevels != null && stAccessLevels != string.Empty)
				{
					xmlTextWriter.WriteStartElement("accesslevels");
					xmlTextWriter.WriteString(stAccessLevels);
					xmlTextWriter.WriteEndElement();
				}

				xmlTextWriter.WriteStartElement("path");
				if (stPath != null && stPath != string.Empty)
					xmlTextWriter.WriteString(stPath);
				xmlTextWriter.WriteEndElement();

				xmlTextWriter.WriteStartElement("name");
				if (stName != null && stName != string.Empty)
					xmlTextWriter.WriteString(stName);
				xmlTextWriter.WriteEndElement();

				xmlTextWriter.WriteStartElement("flags");
				xmlTextWriter.WriteValue(2048);
				xmlTextWriter.WriteEndElement();

				xmlTextWriter.WriteStartElement("interface");		
				if (stCData != null && stCData != string.Empty)		
					xmlTextWriter.WriteCData(stCData);		
				xmlTextWriter.WriteEndElement(); 
				
				xmlTextWriter.WriteEndElement(); //Closing DUT Element
				
				xmlTextWriter.WriteEndDocument();
				xmlTextWriter.Flush();
				xmlTextWriter.Close();

				stringWriter.Flush();

				return stringWriter.ToString();
			}
			catch
			{
				throw new System.Exception();
			}
		}

		/// <summary>
		/// Generate xml description for Function, Function block, program.
		/// </summary>
		/// <param name="stName">Name of the Function.</param>
		/// <param name="stPath">Path of Function in treeview</param>
		/// <param name="astCData">Content of Function Header and Body [0] Header, [1] Body</param>
		/// <param name="stAccessLevels">Accessrights for Function e.g. ""READ|WRITE|INSERT|DELETE""</param>
		/// <returns>String with xml description of Function.</returns>
		/// <exception>
		/// System.Exception - any other error
		/// </exception>
		public static string GenerateFunctionXML(string stName, string stPath, string[] astCData, string stAccessLevels)
		{
			try
			{
				// Root pou with an interface holding the declaration and an st/body element
				// holding the code.
				StringWriterWithEncoding stringWriter = new StringWriterWithEncoding(Encoding.GetEncoding("iso-8859-1"));							
				XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);					

				xmlTextWriter.Formatting = Formatting.Indented;					
				xmlTextWriter.WriteStartDocument();					
				xmlTextWriter.WriteStartElement("pou");					

				if (stAccessLevels != null && stAccessLevels != string.Empty)
				{
					xmlTextWriter.WriteStartElement("accesslevels");
					xmlTextWriter.WriteString(stAccessLevels);
					xmlTextWriter.WriteEndElement();
				}

				xmlTextWriter.WriteStartElement("path");					
				if (stPath != null && stPath != string.Empty)					
					xmlTextWriter.WriteString(stPath);					
				xmlTextWriter.WriteEndElement(); 					
					
				xmlTextWriter.WriteStartElement("name");					
				if (stName != null && stName != string.Empty)					
					xmlTextWriter.WriteString(stName);					
				xmlTextWriter.WriteEndElement(); 					
					
				xmlTextWriter.WriteStartElement("flags");					
				xmlTextWriter.WriteValue(2048);					
				xmlTextWriter.WriteEndElement(); 					
					
				xmlTextWriter.WriteStartElement("interface");					
				// The Length checks let astCData hold fewer than two entries; a null array throws
				// and is rethrown as System.Exception.
				if ( (astCData.Length > 0 && astCData[0] != null) && (astCData[0] != string.Empty) )					
					xmlTextWriter.WriteCData(astCData[0]);					
				xmlTextWriter.WriteEndElement(); 					
					
				xmlTextWriter.WriteStartElement("st");					
				xmlTextWriter.WriteStartElement("body");					
				// The body is never left empty: missing code becomes the empty statement ";".
				if ( (astCData.Length > 1 && astCData[1] != null) && (astCData[1] != string.Empty) )					
					xmlTextWriter.WriteCData(astCData[1]);		
				else 
					xmlTextWriter.WriteCData(";");
				xmlTextWriter.WriteEndElement(); //Body
				xmlTextWriter.WriteEndElement(); //ST

				// The pou element is left open here and is closed by WriteEndDocument.
				xmlTextWriter.WriteEndDocument();					
				xmlTextWriter.Flush();					
				xmlTextWriter.Close();
					
                stringWriter.Flush();

				return stringWriter.ToString();
			}
			catch
			{
				throw new System.Exception();
			}
		}

		/// <summary>
		/// Generate xml description for TaskConfig. (set)
		/// </summary>
		/// <param name="stXMLCurrentTaskConfig">Current taskconfig from CoDeSys. (IDevice.InterchangeData)</param>
		/// <param name="entriesToSet">Task entries to set, each with called function and taskId</param>
		/// <returns>String with xml description of TaskConfig.</returns>
		/// <exception>
		/// System.ArgumentException - if currentTaskConfig is empty or null
		/// System.Exception - any other error
		/// </exception>
		public static string GenerateTaskConfigXML(string stXMLCurrentTaskConfig, CoDeSysTaskEntry[] entriesToSet)
		{
			// Null or empty input fails early with ArgumentException, before the catch-all that
			// would turn it into System.Exception.
			if (stXMLCurrentTaskConfig == null || stXMLCurrentTaskConfig == string.Empty)
				throw new ArgumentException();
				
			try
			{
				// Copies the current task list to a new task-list, drops every systemevent whose
				// id matches an entry to set, and writes the new entries just before debug-task.
				// For example, with entries for ids 5 and 7, existing systemevents 5 and 7 are
				// replaced by the new pair.
				StringWriterWithEncoding stringWriter = new StringWriterWithEncoding(Encoding.GetEncoding("iso-8859-1"));								
				XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);	

				System.IO.StringReader stringReader = new System.IO.StringReader(stXMLCurrentTaskConfig);
				XmlTextReader xmlTextReader = new XmlTextReader(stringReader);
				xmlTextReader.WhitespaceHandling = WhitespaceHandling.None;
				// Setting XmlResolver to null stops the reader from fetching external DTDs or
				// entities named in the input.
				xmlTextReader.XmlResolver = null;

				xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.WriteStartDocument();

				// The source's own task-list root is skipped further down, and this element is
				// written in its place.
				xmlTextWriter.WriteStartElement("task-list");

				xmlTextReader.Read();

				while (!xmlTextReader.EOF)
				{
					if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.LocalName == "systemevent")
					{
						// ReadSubtree isolates one systemevent, so ReadOuterXml stops at its end
						// tag; the copy is then reparsed so it can still be written after the id
						// check.
						XmlReader xmlReader = xmlTextReader.ReadSubtree();
						xmlReader.Read();

						string stEntry = xmlReader.ReadOuterXml();

						System.IO.StringReader stringReaderEntry = new System.IO.StringReader(stEntry);
						XmlReader xmlReaderEntry = new XmlTextReader(stringReaderEntry);
						xmlReaderEntry.Read();

						bool fAdd = true;
						foreach(CoDeSysTaskEntry entry in entriesToSet)
						{
							// This is a text match on the serialized entry, so an id written with
							// whitespace or attributes does not match and the old entry is kept. A
							// null entriesToSet throws here.
							if (stEntry.Contains("<id>" + entry.TaskId + "</id>"))
							{
								fAdd = false;
								break;
							}
						}
						
						if (fAdd)
							xmlTextWriter.WriteNode(xmlReaderEntry, false);

						xmlReader.Close();
						xmlReaderEntry.Close();

						// Steps over the end of the subtree, which the subtree reader has already
						// consumed.
						xmlTextReader.Read();
					}
					else if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.LocalName == "debug-task")
					{
						//Write new entries before start CoDeSys debugtask
						foreach(CoDeSysTaskEntry entry in entriesToSet)
						{	
							// If the input has no debug-task element, none of the new entries are
							// written.
							xmlTextWriter.WriteStartElement("systemevent");
								xmlTextWriter.WriteStartElement("calledpou");
								xmlTextWriter.WriteString(entry.CalledFunction);
								xmlTextWriter.WriteEndElement();

								xmlTextWriter.WriteStartElement("id");
								xmlTextWriter.WriteString(entry.TaskId);
								xmlTextWriter.WriteEndElement();
							xmlTextWriter.WriteEndElement();
						}
						
						//Append CoDeSys debugtask
						xmlTextWriter.WriteNode(xmlTextReader,false);
					}
					else if (xmlTextReader.NodeType == XmlNodeType.Element && (xmlTextReader.LocalName != "xml" && xmlTextReader.LocalName != "task-list"))
					{
						// WriteNode already moves the reader past the copied element, onto the
						// node that follows it.
						xmlTextWriter.WriteNode(xmlTextReader,false);
					}
					else
					{
						// Skips the XML declaration, the task-list start and end tags, and any
						// non-element nodes.
						xmlTextReader.Read();
					}
				}

				xmlTextWriter.WriteEndElement(); //TaskList

				xmlTextWriter.WriteEndDocument();

				xmlTextReader.Close();

				xmlTextWriter.Flush();
				xmlTextWriter.Close();

				stringWriter.Flush();
				
				return stringWriter.ToString();
			}
			catch
			{
				throw new System.Exception();
			}
		}

		/// <summary>
		/// Helperfunction to create workaround for target settings write (after save and full download)
		/// </summary>
		/// <param name="stDeviceId">Deviceid.</param>
		/// <returns>String with xml description of taget settings</returns>
		/// <exception>
		/// System.Exception - any other error
		/// </exception>
		public static string GenerateTargetSettingsXML(string stDeviceId)
		{
			try
			{
				// The returned document holds only the configuration id; no other target setting
				// is written.
				StringWriterWithEncoding stringWriter = new StringWriterWithEncoding(Encoding.GetEncoding("iso-8859-1"));			
				XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);

				xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.WriteStartDocument();
				xmlTextWriter.WriteStartElement("target-settings");
				xmlTextWriter.WriteStartElement("configuration-id");
				xmlTextWriter.WriteString(stDeviceId);
				xmlTextWriter.WriteEndElement();
				xmlTextWriter.WriteEndElement();
				xmlTextWriter.WriteEndDocument();
				xmlTextWriter.Flush();
				xmlTextWriter.Close();

				stringWriter.Flush();

				return stringWriter.ToString();
			}
			catch
			{
				throw new System.Exception();
			}
		}

		/// <summary>
		/// Helperfunction to create xml description for empty PRG.
		/// </summary>
		/// <param name="stPRGName">Name of the PRG.</param>
		/// <returns>String with xml description of PRG.</returns>
		/// <exception>
		/// System.Exception - any other error
		/// </exception>
		public static string GenerateEmptyPRGXML(string stPRGName)
		{
			try
			{
				// Index 0 holds the declaration and index 1 the code, as GenerateFunctionXML
				// expects.
				string[] astCData = new string[2];

				StringBuilder stCData = new StringBuilder();

				//variable declaration
				stCData.Append("PROGRAM "+stPRGName);
				// Uses CRLF line breaks inside the declaration; a null name yields "PROGRAM " with
				// no name.
				stCData.Append("\r\nVAR");
				stCData.Append("\r\nEND_VAR");
				astCData[0] = stCData.ToString();

				//code part
				stCData = new StringBuilder();
				stCData.Append(";");
				astCData[1] = stCData.ToString();

				// An empty path puts the program at the root of the tree, with every access level
				// granted.
				return GenerateFunctionXML(stPRGName, String.Empty, astCData, ObjectAccessLevels.ACCESS_LEVEL_ALL);
			}
			catch
			{
				throw new System.Exception();
			}
		}

	}

	#endregion

}
