using System;
using System.Xml;
using System.Collections;
using System.Reflection;

namespace Welririx.Core.ImportEngine
{
	/// <summary>
	/// Summary description for TemplateInfo.
	/// </summary>
	public class TemplateInfo:ImportBase
	{
		/* Attributes of GENERAL */
		private string m_sOnError		 			= Business.NullDefault.StringDefault;

		/* Attributes of _FILE */
		private string m_sTemplateFilePath		 	= Business.NullDefault.StringDefault;
		private string m_sDataFilePath				= Business.NullDefault.StringDefault;
		private DataFileType m_enFileType;
		private string m_sFileHeader				= Business.NullDefault.StringDefault;
		private string m_sColumnDelimiter	 		= Business.NullDefault.StringDefault;
		private string m_sRecordDelimiter	 		= Business.NullDefault.StringDefault;
		private string m_sStartTagForGoodData	 	= Business.NullDefault.StringDefault;
		private string m_sEndTagForGoodData	 		= Business.NullDefault.StringDefault;

		/* Collections for multiple actors declared for a single node type. */
		ImportActors m_objTemplateActors			= new ImportActors();

		/* Collection for all the Keywords. */
		ColumnInfoCollection m_objColumnInfoCollection    = new ColumnInfoCollection();

		/* Collection for all the import data rows. */
		ImportDataRowCollection m_objImportDataRows	= new ImportDataRowCollection();

		/* Scope Incrementer */
		int m_iScopeIncrementer				= 0;
		int m_iLowestScope					= 0;

		/* Hashtable for Business Object, to minimize calls to reflection. */
		private Hashtable m_htBOPool			= new Hashtable();

		public TemplateInfo(AccessControl.IAccessUser p_UserInfo)
		{
			// Passes the information to the base class.
			this.UserInfo	= p_UserInfo;
		}
		
		# region Public Methods
	
		/// <summary>
		/// Represent the module to consider in case of Data or import Errors.
		/// Valid values are:
		///		Error.
		///		Skip.
		///		LogToFile.
		///		LogToConsole.
		///		AddToResult.
		/// </summary>
		public string OnError
		{
			get
			{
				return m_sOnError;
			}
			set
			{
				m_sOnError = value;
			}
		}

		/// <summary>
		/// The XML file that represents this template.
		/// </summary>
		public string TemplateFilePath
		{
			get
			{
				return m_sTemplateFilePath;
			}
			set
			{
				m_sTemplateFilePath = value;
			}
		}
		/// <summary>
		/// The Path and name of the file which holds the data to be imported.
		/// </summary>
		public string DataFilePath
		{
			get
			{
				return m_sDataFilePath;
			}
			set
			{
				m_sDataFilePath = value;
			}
		}

		/// <summary>
		/// The File Type attribute of the file section.
		/// </summary>
		public DataFileType FileType
		{
			get
			{
				return m_enFileType;
			}
			set
			{
				m_enFileType = value;
			}
		}

		/// <summary>
		/// The Start line of the import file.
		/// </summary>
		public string FileHeader
		{
			get
			{
				return m_sFileHeader;
			}
			set
			{
				m_sFileHeader = value;
			}
		}
	
		/// <summary>
		/// The Column Delimiter of the import file.
		/// </summary>
		public string ColumnDelimiter
		{
			get
			{
				return m_sColumnDelimiter;
			}
			set
			{
				m_sColumnDelimiter = value;
			}
		}

		/// <summary>
		/// The Record Delimiter of the import file.
		/// </summary>		
		public string RecordDelimiter
		{
			get
			{
				return m_sRecordDelimiter;
			}
			set
			{
				m_sRecordDelimiter = value;
			}
		}

		/// <summary>
		/// The start tag for Good Data in the import file.
		/// </summary>		
		public string StartTagForGoodData
		{
			get
			{
				return m_sStartTagForGoodData;
			}
			set
			{
				m_sStartTagForGoodData = value;
			}
		}

		/// <summary>
		/// The end tag for Good Data in the import file.
		/// </summary>		
		public string EndTagForGoodData
		{
			get
			{
				return m_sEndTagForGoodData;
			}
			set
			{
				m_sEndTagForGoodData = value;
			}
		}

		/// <summary>
		/// ImportActors collection holds the information loaded from ACTORS section.
		/// </summary>
		public ImportActors TemplateActors
		{
			get
			{
				return m_objTemplateActors;
			}
			set
			{
				m_objTemplateActors = value;
			}
		}

		/// <summary>
		/// ColumnInfoCollection loads the information of all Keywords of Template.
		/// </summary>
		public ColumnInfoCollection ColumnInfoCollection
		{
			get
			{
				return m_objColumnInfoCollection;
			}
			set
			{
				m_objColumnInfoCollection = value;
			}
		}

		/// <summary>
		/// ImportDataRowInfo holds the information of import file row
		/// definitions along with their identifiers.
		/// </summary>
		public ImportDataRowCollection ImportDataRows
		{
			get
			{
				return m_objImportDataRows;
			}
			set
			{
				m_objImportDataRows = value;
			}
		}

		/// <summary>
		/// Opens a stream reader on the data file to be imported.
		/// </summary>
		public Result LoadData( ref System.IO.StreamReader p_srDataReader )
		{
			Result res = Welririx.Core.Result.Success;
			try
			{
				System.IO.StreamReader sr = null;
						
				// A missing file leaves the reference null and returns an error. The caller owns
				// and must dispose of the returned reader.
				if( System.IO.File.Exists( m_sDataFilePath ) )
				{
					sr	= new System.IO.StreamReader( m_sDataFilePath );
				}
				else
					res += new Result( this, 500, ResultSeverity.Error, "The given Data File '" + m_sDataFilePath + "' doesn't exist.");

				p_srDataReader = sr;
			}
			catch(Exception exc)
			{
				res += new Result( this, 500, ResultSeverity.Error, "Exception in LoadData() " + exc.Message );
			}
			return res;
		}
		
		/// <summary>
		/// Loads the XML template.
		/// </summary>
		public Result LoadTemplate()
		{
			Result res = Welririx.Core.Result.Success;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
						
				// First, check for the file existance.
				if( System.IO.File.Exists( m_sTemplateFilePath ) )
				{
					// Now, load the template file.
					xmlDoc.Load( m_sTemplateFilePath );

					// Load the template in the memory.
					res += LoadTemplateInfo( xmlDoc );

					// Check for the validity of the template.
					if( res.IsSuccess )
					{
						// Check if Actors, required Scope Identifiers, Duplicate
						// Identifier are missing.
						res += ValidateLoadedTemplate();
					}
						
					// Set the scope of template actors.
					if( res.IsSuccess )
					{
						// Runs only after validation passes, since it relies on every non-skipped
						// column having an actor and on the actor's moniker being found among the
						// columns.
						SetTemplateActorScope();
					}
				}
				else
					res += new Result( this, 500, ResultSeverity.Error, "The given Template File '" + m_sTemplateFilePath + "' doesn't exist.");
			}
			catch(Exception exc)
			{
				res += new Result( this, 500, ResultSeverity.Error, "Exception in LoadTemplate() " + exc.Message );
			}
			return res;
		}

		# endregion Public Methods

		# region Private Methods

		/// <summary>
		/// Load the template in the memory.
		/// </summary>
		private Result LoadTemplateInfo( XmlDocument p_xmlDocument )
		{
			Result res = Welririx.Core.Result.Success;

			try
			{
				XmlNodeList xnlGeneral							= p_xmlDocument.SelectNodes("/WELRIRIX/_PROCESSFILE");


				// Process _FILE node.
				XmlNodeList xnlFile								= p_xmlDocument.SelectNodes("/WELRIRIX/_FILE");
				res += ProcessFileNode( xnlFile );

				// Process Actors node.
				if( res.IsSuccess )
				{
					XmlNodeList xnlActors						= p_xmlDocument.SelectNodes("/WELRIRIX/_ACTORS");
					res += ProcessActorsNode( xnlActors );
				}

				// Process DataNodes - Level 0
				if( res.IsSuccess )
				{
					XmlNodeList xnlHeader						= p_xmlDocument.SelectNodes("/WELRIRIX/HEADER");

					if ( xnlHeader.Count > 0 )
					{
						// The scope counter restarts at 0 for every top-level HEADER, ROW and
						// FOOTER, so each of them numbers its nested scopes from zero.
						m_iScopeIncrementer=0;
						res += ProcessDataNodes( xnlHeader[0] );
					}
				}

				// Process DataNodes - Level 1
				if( res.IsSuccess )
				{
					XmlNodeList xnlRow							= p_xmlDocument.SelectNodes("/WELRIRIX/ROW");
					foreach ( XmlNode xnRow in xnlRow )
					{
						m_iScopeIncrementer=0;
						res += ProcessDataNodes( xnRow );
					}
				}

				// Process DataNodes - Level 0
				if( res.IsSuccess )
				{
					XmlNodeList xnlFooter						= p_xmlDocument.SelectNodes("/WELRIRIX/FOOTER");
					if ( xnlFooter.Count > 0 )
					{
						m_iScopeIncrementer=0;
						res += ProcessDataNodes( xnlFooter[0] );
					}
				}
			}
			catch(Exception exc)
			{
				res += new Result( this, 500, ResultSeverity.Error, "Exception in LoadTemplateInfo() " + exc.Message );
			}

			return res;
		}

		/// <summary>
		/// Load the File Node in memory.
		/// </summary>
		private Result ProcessFileNode( XmlNodeList xnlFile )
		{
			Result res				= Welririx.Core.Result.Success;
			
			try
			{
				// Process Type attribute.
				if ( xnlFile[0].Attributes.GetNamedItem("_TYPE") != null )
				{
					string sType = xnlFile[0].Attributes.GetNamedItem("_TYPE").Value.ToLower();

					// Converts the file type in DataFileType enum.
					if ( sType == "delimited" )
					{
						m_enFileType	= DataFileType.Delimited;
					}
					else if ( sType == "fixedlength" )
					{
						m_enFileType	= DataFileType.FixedLength;
					}
				}

				// Process ColumnDelimiter is file type is delimited.
				if ( xnlFile[0].Attributes.GetNamedItem("_COLUMNDELIMITER") != null )
				{
					m_sColumnDelimiter = xnlFile[0].Attributes.GetNamedItem("_COLUMNDELIMITER").Value;

					// A file type that is neither delimited nor fixed length leaves m_enFileType
					// at its default, which CheckRequiredAttributes treats as undefined (0).
					if ( m_enFileType == DataFileType.Delimited )
					{
						if ( m_sColumnDelimiter.Length==0 )
						{
							res += new Result( this, 499, ResultSeverity.Error, "NONE or BLANK _COLUMNDELIMITER defined.");
						}
						else if ( m_sColumnDelimiter.Length!=1 )
						{
							res += new Result( this, 499, ResultSeverity.Error, "_COLUMNDELIMITER should have exactly one character.");
						}
					}
				}

				// Process RecordDelimiter.
				if ( xnlFile[0].Attributes.GetNamedItem("_RECORDDELIMITER") != null )
				{
					// The value is trimmed, so a delimiter made only of whitespace counts as
					// empty. The escaped forms "\n" and "\r" are turned into the real control
					// characters.
					m_sRecordDelimiter = xnlFile[0].Attributes.GetNamedItem("_RECORDDELIMITER").Value.Trim();

					if ( m_sRecordDelimiter.Length==0 )
					{
						res += new Result( this, 499, ResultSeverity.Error, "_RECORDDELIMITER cannot be empty.");
					}
					else if ( m_sRecordDelimiter=="\\n" )
					{
						m_sRecordDelimiter = "\n";
					}
					else if ( m_sRecordDelimiter=="\\r" )
					{
						m_sRecordDelimiter = "\r";
					}
				}
				else
				{
					// Without the attribute, records are split on a line feed.
					m_sRecordDelimiter = "\n";
				}

				// Process _STARTTAGFORGOODDATA.
				if ( xnlFile[0].Attributes.GetNamedItem("_STARTTAGFORGOODDATA") != null )
				{
					m_sStartTagForGoodData = xnlFile[0].Attributes.GetNamedItem("_STARTTAGFORGOODDATA").Value;
				}

				// Process _ENDTAGFORGOODDATA.
				if ( xnlFile[0].Attributes.GetNamedItem("_ENDTAGFORGOODDATA") != null )
				{
					m_sEndTagForGoodData = xnlFile[0].Attributes.GetNamedItem("_ENDTAGFORGOODDATA").Value;
				}
			}
			catch(Exception exc)
			{
				res += new Result( this, 499, ResultSeverity.Error, "Exception in LoadFileNode. " + exc.Message);
			}
			return res;
		}

		/// <summary>
		/// Process Actor node.
		/// </summary>
		private Result ProcessActorsNode( XmlNodeList xnlActors )
		{
			Result res				= Welririx.Core.Result.Success;

			// Only the first _ACTORS element is read; its children are the actor nodes, and a
			// missing _ACTORS element throws here, since this method has no catch of its own.
			xnlActors			= xnlActors[ 0 ].ChildNodes;

			// First node must be a _DEFAULT.
			if( xnlActors[ 0 ].Name != "_DEFAULT" )
			{
				res += new Result( this, 499, ResultSeverity.Error, "First Actor should be DEFAULT actor");
				return res;
			}

			foreach( XmlNode xnActor in xnlActors )
			{
				// Process each Actor node (or sub node).
				res += ProcessSingleActorNode( xnActor );

				// Stops at the first failing actor so later actors are not added after an error.
				if( !res.IsSuccess )
					break;
			}

			return res;
		}

		/// <summary>
		/// Process each actor recursively,which may contains zero or more
		/// actors as subnodes.
		/// </summary>
		private Result ProcessSingleActorNode( XmlNode p_xnActor )
		{
			Result res				= Welririx.Core.Result.Success;
			string sIteratesActorID	= Business.NullDefault.StringDefault;

			if ( p_xnActor.NodeType != System.Xml.XmlNodeType.Element )
				return res;

			// Check for mandatory attributes.
			if( p_xnActor.Attributes.GetNamedItem("_ID") != null )
			{
				ImportActor objActor
								= new ImportActor( );

				objActor.UserInfo	= this.UserInfo;
				objActor.ActorType	= ImportBase.ImportActorType.OBJECT;
				// -1 marks a scope not yet known; SetTemplateActorScope fills it in after
				// validation.
				objActor.Scope      = -1;
					
				objActor.ActorID	= p_xnActor.Attributes.GetNamedItem("_ID").Value.Trim();
					
				if( p_xnActor.Attributes.GetNamedItem("_MONIKER") != null )
				{
					objActor.Moniker= p_xnActor.Attributes.GetNamedItem("_MONIKER").Value.Trim();
				}

				// ACTORID and Moniker cannot be blank. If it is blank, then, cannot work.
				if( objActor.Moniker.Equals("") )
				{
					res += new Result( this, 499, ResultSeverity.Critical, "No Moniker is defined for actor with ActorID " + objActor.ActorID);
				}
				else if( objActor.ActorID.Equals("") )
				{	
					res += new Result( this, 499, ResultSeverity.Critical, "No ActorID is defined for actor with Moniker " + objActor.Moniker);
				}
				else
				{
					// Check for _DEFAULT node.
					if( p_xnActor.Name == "_DEFAULT" )
					{
						objActor.IsDefaultActor = true;
						objActor.Scope			= 0;

						if( p_xnActor.Attributes.GetNamedItem("_COLLECTIONMONIKER") != null )
						{
							objActor.DefaultActorCollectionMoniker
									= p_xnActor.Attributes.GetNamedItem("_COLLECTIONMONIKER").Value.Trim();
						}
					}

					// Check for _COLLECTION
					if( p_xnActor.Attributes.GetNamedItem("_COLLECTION") != null )
					{
						objActor.IsRelatedByCollection	= true;
						objActor.ActorType				= ImportBase.ImportActorType.COLLECTION;
					}

					// Check for _ITERATES
					if( p_xnActor.Attributes.GetNamedItem("_ITERATES") != null )
					{
						objActor.IteratesActorID= p_xnActor.Attributes.GetNamedItem("_ITERATES").Value.Trim();
						objActor.ActorType		= ImportBase.ImportActorType.ITERATOR;
						sIteratesActorID		= objActor.IteratesActorID;
					}
							
					// Check for Relationship.
					if( p_xnActor.Attributes.GetNamedItem("_RELATIONSHIP") != null )
					{
						string sRelationship			
											= p_xnActor.Attributes.GetNamedItem("_RELATIONSHIP").Value.Trim();
						string sParentActorMoniker
											= Business.NullDefault.StringDefault;
						string sRelPropertyName
											= Business.NullDefault.StringDefault;

						DataOutput.KeywordDataType enKWDataType = default(DataOutput.KeywordDataType);
						string sValue = Business.NullDefault.StringDefault;

						// To support derived keywords, request is sent to resolve the Key word with
						// parameter bLoadBOPropertyInfo as true.
						res += ResolveKeyword( sRelationship, true, ref enKWDataType, ref sValue, ref sParentActorMoniker, ref sRelPropertyName );

						// call the resolvekeyword and set the moniker, property and parent actor here
						objActor.ParentActorMoniker	= sParentActorMoniker;
						objActor.PropertyForRelation= sRelPropertyName;
						objActor.ParentActorID		= sValue;
					}

					if( res.IsSuccess && p_xnActor.Attributes.GetNamedItem("_BOLINK") != null )
					{
						// A _BOLINK is only allowed on monikers in the application's agency
						// namespace, that is, "<AgencyName>.".
						if( objActor.Moniker.StartsWith( ServerApplication.AgencyName + "." ) )
						{
							string sExistingBOKeyword	
											= p_xnActor.Attributes.GetNamedItem("_BOLINK").Value.Trim( );
							string sExistingMoniker
											= Welririx.Core.Business.NullDefault.StringDefault;
							string sRelPropertyName
											= Welririx.Core.Business.NullDefault.StringDefault;

							DataOutput.KeywordDataType enKWDataType = default(DataOutput.KeywordDataType);
							string sValue = Welririx.Core.Business.NullDefault.StringDefault;

							res += ResolveKeyword( sExistingBOKeyword, true, ref enKWDataType, ref sValue, 
								ref sExistingMoniker, ref sRelPropertyName );

							objActor.ActorType		= ImportBase.ImportActorType.AGENCYOBJECT;
							objActor.ParentActorMoniker
													= sExistingMoniker;	// Moniker of the existing object.

							ImportActor objExistingActor;

							res += m_objTemplateActors.GetActorByMoniker( sExistingMoniker, out objExistingActor );
							if ( objExistingActor == null )
							{
								res += new Result( this, 6922994, ResultSeverity.Error, 
									"NULL Existing Actor :" + sExistingBOKeyword + ": for Link Actor :" + objActor.ActorID
									+ " in ProcessAgencyActor()." );
							}
							objActor.PropertyForRelation
													= sRelPropertyName;
							if ( objExistingActor != null )
								objActor.ParentActorID	= objExistingActor.ActorID;
						}
						else
						{
							res += new Result( this, 499, ResultSeverity.Error,
								"Actor " + objActor.ActorID + " having a _BOLINK attribute should be a "
								+ ServerApplication.AgencyName + " Agency object.");
						}
					}
							
					// In case of collection Actor, iterated actor may not exist.
					if( res.IsSuccess && objActor.IsRelatedByCollection )
					{
						// An actor with _ITERATES as well is an iterator and cannot be a collection.
						if ( sIteratesActorID.Length>0 )
						{
							res += new Result( this, 499, ResultSeverity.Error,
								"A COLLECTION Actor :" + objActor.ParentActorID + ": cannot be ITERATOR.");	
						}
						else if ( p_xnActor.Name == "_DEFAULT" )
						{
							res += new Result( this, 499, ResultSeverity.Error,
								"The DEFAULT Actor cannot be COLLECTION.");
						}
					}
							
					// Add this actor to the collection.
					if( res.IsSuccess && !m_objTemplateActors.Exists( objActor.ActorID, false ) )
						m_objTemplateActors.Add( objActor );
				}
			}
			else
			{
				res += new Result( this, 499, ResultSeverity.Critical,
					"No ActorID is defined for one or more Actors.");
			}
			
			return res;
		}

		/// <summary>
		/// Procee the data node in memory.
		/// </summary>
		private Result ProcessDataNodes( XmlNode p_xnNode )
		{
			Result res							= Welririx.Core.Result.Success;

			if ( p_xnNode == null || p_xnNode.NodeType != System.Xml.XmlNodeType.Element ) return res;

			string sNodeName = p_xnNode.Name.Trim().ToUpper();
			// sNodeName is not used after this point.
			if ( sNodeName.ToUpper()=="#TEXT" )
			{
				sNodeName = p_xnNode.Value.Trim();
			}

			res = ProcessSingleDataNode( p_xnNode );

			foreach(XmlNode xnChildNode in p_xnNode.ChildNodes)
			{
				// After the first failure the remaining children are skipped, yet the loop still
				// runs to the end.
				if ( res.IsSuccess )
				{
					res += ProcessDataNodes( xnChildNode );
				}
			}

			return res;
		}

		/// <summary>
		/// Procee a single data node in memory.
		/// </summary>
		private Result ProcessSingleDataNode( XmlNode p_xnNode )
		{
			Result res							= Welririx.Core.Result.Success;

			string sNodeName = p_xnNode.Name.Trim().ToUpper();
			if ( sNodeName.Equals("_ACTOR") )
			{
				res += ProcessSingleActorNode( p_xnNode );
			}
			else if ( sNodeName.StartsWith("KW_") || sNodeName.IndexOf(".")>0 || sNodeName.StartsWith("_SKIP"))
			{
				res += ProcessKeywordForData( p_xnNode );
			}
			else if ( sNodeName.Equals("_ACTORS") || sNodeName.Equals("_ERRORREPORTER") )
			{
				// do nothing
			}
			else if ( sNodeName.Equals("ROW") || sNodeName.Equals("HEADER") || sNodeName.Equals("FOOTER") )
			{
				m_iScopeIncrementer++;
				// m_iLowestScope only ever grows across HEADER, ROW and FOOTER passes, even though
				// the incrementer is reset before each top-level node.
				if ( m_iScopeIncrementer > m_iLowestScope )
				{
					m_iLowestScope = m_iScopeIncrementer;
				}

				string sStartTag	= "";
				int iStartLength	= 0;
				int iStartPosition	= 0;

				if ( p_xnNode.Attributes.GetNamedItem("_ROWSTARTTAG") != null )
				{
					sStartTag		= p_xnNode.Attributes.GetNamedItem("_ROWSTARTTAG").Value.Trim();
					if ( p_xnNode.Attributes.GetNamedItem("_ROWSTARTPOSITION") != null )
					{
						iStartPosition		= Welririx.Core.Converter.CastToInt( p_xnNode.Attributes.GetNamedItem("_ROWSTARTPOSITION").Value.Trim() );
					}
					if ( p_xnNode.Attributes.GetNamedItem("_ROWSTARTLENGTH") != null )
					{
						iStartLength	= Welririx.Core.Converter.CastToInt( p_xnNode.Attributes.GetNamedItem("_ROWSTARTLENGTH").Value.Trim() );
					}

					// An empty tag, or a literal "\n" or "\r", cannot mark a row on its own; such
					// a row is accepted only when both a start position and a start length other
					// than zero are given.
					if ( sStartTag.Length==0 || sStartTag=="\\n" || sStartTag=="\\r" )
					{
						if ( iStartPosition==0 || iStartLength==0 )
						{
							res += new Result( this, 499, ResultSeverity.Error,
								"_ROWSTARTTAG cannot be empty or start with '\\n' and/or '\\r'."
								+ " Found mentioned valued tag at position "
								+ (ImportDataRows.Count+1) + ".");
						}
					} 
					else
					{
						// Start tags must be unique over all rows read so far, because the tag is
						// what tells one row kind from another in the data file.
						foreach(ImportDataRow objTempImportDataRow in ImportDataRows)
						{
							if ( objTempImportDataRow.StartTag == sStartTag )
							{
								res += new Result( this, 499, ResultSeverity.Error,
									"Duplicate value found for _ROWSTARTTAG " + sStartTag + ".");
								break;
							}
						}
					}
				}

				if ( res.IsSuccess )
				{
					ImportDataRow objImportDataRow	= new ImportDataRow();
					objImportDataRow.StartTag		= sStartTag;
					objImportDataRow.StartLength	= iStartLength;
					objImportDataRow.StartPosition	= iStartPosition;

					if ( sNodeName.Equals("ROW") )
					{
						objImportDataRow.Type		= ImportRowType.Row;
					}
					else if ( sNodeName.Equals("HEADER") )
					{
						objImportDataRow.Type		= ImportRowType.Header;
					}
					else if ( sNodeName.Equals("FOOTER") )
					{
						objImportDataRow.Type		= ImportRowType.Footer;
					}

					ImportDataRows.Add( objImportDataRow );
				}
			}
			else if ( p_xnNode.Attributes.Count>0 && p_xnNode.Attributes.GetNamedItem("_ITERATOR") != null )
			{
				string sIteratorActorID			= p_xnNode.Attributes.GetNamedItem("_ITERATOR").Value;
				ImportActor objIteratorActor;
				ImportActor objIteratesActor;

				// First get the iterator actor.
				res += m_objTemplateActors.GetActorByID( sIteratorActorID, out objIteratorActor );
				// GetActorByID leaves the out value null when no actor matches; the null reference
				// exception that follows here is not caught in this method and ends loading
				// through LoadTemplateInfo.
				sIteratorActorID					= objIteratorActor.IteratesActorID;
				res += m_objTemplateActors.GetActorByID( sIteratorActorID, out objIteratesActor );
				// The iterated actor takes the current scope, and the incrementer then rises so
				// keywords nested under this element fall into the next scope. m_iLowestScope
				// keeps the deepest value reached, which sizes the per-scope arrays used during
				// validation.
				objIteratesActor.Scope				= m_iScopeIncrementer;

				m_iScopeIncrementer++;
				if ( m_iScopeIncrementer > m_iLowestScope )
				{
					m_iLowestScope = m_iScopeIncrementer;
				}
			}

			return res;
		}
		
		/// <summary>
		/// Procee a keyword in memory.
		/// </summary>
		private Result ProcessKeywordForData( XmlNode p_xnNode )
		{
			Result res							= Welririx.Core.Result.Success;

			try
			{
				// Create an object of ColumnInfo.
				ColumnInfo objColumnInfo		= new ColumnInfo();
				
				// Check for _COMPOSITE.
				if ( p_xnNode.Attributes.GetNamedItem("_COMPOSITE") != null )
				{
					objColumnInfo.IsComposite	= true;
				}

				// Set the ColumnID.
				objColumnInfo.ColumnID			= GenerateColumnID( objColumnInfo.IsComposite );

				// Check if the Keyword is _SKIP.
				if ( p_xnNode.Name.Trim().ToUpper() == "_SKIP" )
				{
					objColumnInfo.Skip			= true;
					m_objColumnInfoCollection.Add( objColumnInfo );
				}
				else
				{
					// Loads a Keyword or a Derived Keyword.
					string sKeyword				= p_xnNode.Name.Trim();
					// Keeps the text from "KW_" onward, so "ActorID.KW_X" is stored as "KW_X". A
					// name with no "KW_" makes Substring throw, and the catch below reports it.
					objColumnInfo.Keyword		= sKeyword.Substring( sKeyword.IndexOf("KW_") );

					// Check for Derived keyword.
					string sActorID				= Business.NullDefault.StringDefault;
					if ( sKeyword.IndexOf(".")>0 && !sKeyword.StartsWith("KW_") )
					{
						sActorID = sKeyword.Substring( 0, sKeyword.IndexOf(".") );
					}

					// Load and Check for _REQUIRED.
					if ( p_xnNode.Attributes.GetNamedItem("_REQUIRED") != null )
					{
						objColumnInfo.IsRequired= true;
					}

					// Resolve the Keyword.
					res += ResolveKeyword( sKeyword, ref objColumnInfo );

					if( res.IsSuccess )
					{
						if( objColumnInfo.Moniker != "" )
						{
							// Code to check if all the DKWRuleParams exist as Data Keyword.
							// in case of hardcoded value...skip.
							if ( objColumnInfo.DKWRules != null )
							{
								for (  int i=0; i<objColumnInfo.DKWRuleParams.Count; i++ )
								{
									object[] args		= (object[]) objColumnInfo.DKWRuleParams[i];
									foreach ( object oArg in args )
									{
										if ( oArg.ToString().StartsWith("KW_") )
										{
											// Takes the text between the first and second
											// underscore, so "KW_NAME" yields "NAME". Only
											// keywords already read are found, so a parameter must
											// refer to an earlier column.
											string sExistingDataKeyword = oArg.ToString().Split('_')[1];
											if ( !m_objColumnInfoCollection.Exists( sExistingDataKeyword ) )
											{
												res += new Result( this, 499, ResultSeverity.Error,
													"No Data actor is defined for one of method parameter of Derived Keyword "
													+ objColumnInfo.Keyword.ToUpper() + "." );
												return res;
											}
										}
									}
								}
							}

							// Process _DEFAULTIDENTIFIER.
							if ( p_xnNode.Attributes.GetNamedItem("_DEFAULTIDENTIFIER") != null )
							{
								objColumnInfo.IsDefaultIdentifier
												= true;
								objColumnInfo.IsScopeIdentifier
												= true;
							}

							// Process _ScopeIdentifier.
							if ( p_xnNode.Attributes.GetNamedItem("_SCOPEIDENTIFIER") != null )
							{
								objColumnInfo.IsScopeIdentifier
												= true;
							}

							// Process _RecordIdentifier.
							if ( p_xnNode.Attributes.GetNamedItem("_RECORDIDENTIFIER") != null )
							{
								objColumnInfo.IsRecordIdentifier
												= true;
							}

							// Process _StartPosition.
							if ( p_xnNode.Attributes.GetNamedItem("_STARTPOSITION") != null )
							{
								objColumnInfo.StartPosition
												= Converter.CastToInt( p_xnNode.Attributes.GetNamedItem("_STARTPOSITION").Value.Trim() );
							}

							// Process _Length.
							if ( p_xnNode.Attributes.GetNamedItem("_LENGTH") != null )
							{
								objColumnInfo.Length
												= Converter.CastToInt( p_xnNode.Attributes.GetNamedItem("_LENGTH").Value.Trim() );
							}

							// Set the Column Scope.
							objColumnInfo.Scope	= m_iScopeIncrementer - 1;

							// Find and set BO property info.
							objColumnInfo.BOPropertyInfo
									= GetPropertyInfo( objColumnInfo.Moniker, objColumnInfo.Property, ref m_htBOPool );

							// Find and set ImportActor - objColumnInfo.ImportActor.
							// Using Actor ID, if ActorID found.
							ImportActor objTempActor;
							if( sActorID != Business.NullDefault.StringDefault )
							{
								// The result of this lookup is not added to res; a missing actor
								// is reported below through the null check.
								m_objTemplateActors.GetActorByID( sActorID, out objTempActor );
							}
							else
							{
								// Find Actor by Moniker.
								res += m_objTemplateActors.GetActorByMoniker( objColumnInfo.Moniker,
									out objTempActor );
							}

							if ( objTempActor != null )
							{
								// Actor associated with this Keyword.
								objColumnInfo.ImportTemplateActor
											= objTempActor;
							}
							else
							{
								res += new Result( this, 499, ResultSeverity.Error,
									"Actor for " + objColumnInfo.Keyword + " keyword is not defined.");
							}

							this.m_objColumnInfoCollection.Add( objColumnInfo );
						}
						else
						{
							res += new Result( this, 499, ResultSeverity.Error,
								"Cannot resolve moniker for Keyword " + objColumnInfo.Keyword );
							return res;
						}
					}
				}
			}
			catch(Exception exc)
			{
				res += new Result( this, 499, ResultSeverity.Error,
					"Exception in ProcessKeywordForData(). " + exc.Message );
			}

			return res;
		}

		/// <summary>
		/// Generates ColumnID for tracking
		/// </summary>
		private string GenerateColumnID( bool p_bIsComposite )
		{
			string sColumnID					= "";

			try
			{
				string sPrevColumnID			= "0";

				// Find the prev Column ID.
				if ( m_objColumnInfoCollection.Count>0 )
				{
					sPrevColumnID				= m_objColumnInfoCollection[ m_objColumnInfoCollection.Count-1 ].ColumnID;

					string[] args				= sPrevColumnID.Split('-');
					int iRowCount				= Converter.CastToInt( args[0] );

					// Row Changed.
					if ( iRowCount < ImportDataRows.Count )
					{
						sPrevColumnID			= "0";
					}
					else
					{
						sPrevColumnID			= args[1];
					}
				}

				// A composite continues the sub-number of the previous composite ("4.1" becomes
				// "4.2"), or opens a new column with ".1" after a plain one. A plain keyword after
				// a composite takes the integer part plus one ("4.2" becomes "5").
				string[] args1				= sPrevColumnID.Split('.');
				if( p_bIsComposite )
				{
					if ( args1.Length > 1 )
					{
						sColumnID				= args1[0] + "." + ( Converter.CastToInt( args1[1] ) + 1 ).ToString();
					}
					else
					{
						int j					= Converter.CastToInt( args1[0] ) +1;
						sColumnID				= j.ToString() + ".1";

					}
				}
				else
				{
					sColumnID			= (Converter.CastToInt( args1[0] )+1).ToString();
				}

				if ( sColumnID == "" )
				{
					throw new Exception("Cannot generate ColumnID.");
				}

				// The ID has the form "rows-column" or "rows-column.sub", where rows is the number
				// of ImportDataRows when the keyword was read. Example: with 2 rows loaded and a
				// previous ID of "2-3", a plain keyword gets "2-4" and a composite gets "2-4.1"; a
				// following composite after "2-4.1" gets "2-4.2".
				sColumnID				= ImportDataRows.Count + "-" + sColumnID;
			}
			catch(Exception)
			{
				throw;
			}

			return sColumnID;
		}

		/// <summary>
		/// Sets the template actor scope.
		/// </summary>
		private void SetTemplateActorScope()
		{
			try
			{
				foreach( ImportActor objActor in m_objTemplateActors )
				{
					// Actors keep -1 until now unless they are the default actor (scope 0) or were
					// iterated (scope set while reading data nodes). They then take the scope of
					// the first column whose moniker matches; a moniker with no column throws, and
					// LoadTemplate turns that into an error result.
					if ( objActor.Scope == -1 )
					{
						ColumnInfo objColumnInfo	=
							m_objColumnInfoCollection.GetColumnInfoByMoniker( objActor.Moniker );
						objActor.Scope				= objColumnInfo.Scope;
					}
				}
			}
			catch(Exception)
			{
				throw;
			}
		}
	
		/// <summary>
		/// Validates the loaded template.
		/// </summary>
		private Result ValidateLoadedTemplate()
		{
			Result res							= Welririx.Core.Result.Success;
			System.Text.StringBuilder sbErr		= new System.Text.StringBuilder();

			// Check for the missing mandatory attributes.
			res									= CheckRequiredAttributes( ref sbErr );

			// Check for the missing Actors and Scope Identifiers.
			res									+= CheckMissingActorsAndScopeIdentifier( ref sbErr );
		
			// Check for multiple Scope Identifier.
			res									+= CheckDuplicateIdentifiers( ref sbErr );

			// Check correctness of relationship property i.e. its readable and writeable.
			// Alos column properties.
			res									+= this.CheckPropertyReadWrite( ref sbErr );

			// Submit the errors in the result.
			string strErr						= sbErr.ToString().Trim();
			// The checks above add their messages to the builder rather than to the result, so a
			// failed template becomes a single error here with all reasons listed on separate
			// lines.
			if ( strErr.Length > 0 )
			{
				strErr							= "Template is not valid due to following reasons:" + 
					Environment.NewLine + strErr;
				res								+= new Result( this, 499, ResultSeverity.Error, strErr );
			}

			return res;
		}

		/// <summary>
		/// Check for multiple Scope Identifier for a same scope.
		/// </summary>
		private Result CheckDuplicateIdentifiers( ref System.Text.StringBuilder p_sbErr )
		{
			Result res							= Welririx.Core.Result.Success;

			try
			{
				// One list item per scope.
				System.Collections.Generic.List< System.Collections.Generic.List<string> > lstDuppScopeIdentifier
							= new System.Collections.Generic.List<System.Collections.Generic.List<string>>();

				// One list per scope from 0 up to m_iLowestScope - 1. A column with a higher scope
				// raises an out-of-range exception, which is reported as an error result.
				for( int i=0; i<m_iLowestScope; i++ )
				{
					lstDuppScopeIdentifier.Add( new System.Collections.Generic.List<string>() );
				}

				//Loop through through the columns
				foreach( ColumnInfo objColInfo in this.ColumnInfoCollection )
				{
					if( objColInfo.IsScopeIdentifier )
					{
						// _DEFAULTIDENTIFIER sets both IsDefaultIdentifier and IsScopeIdentifier
						// to be true and scope for it would be 0.
						lstDuppScopeIdentifier[		objColInfo.Scope		].Add( objColInfo.Keyword );
					}
				}

				// Check for the duplicate scope identifier.
				{	// Sub-scope.
					for( int iScope = 0; iScope<lstDuppScopeIdentifier.Count; iScope++ )
					{
						System.Collections.Generic.List<string> lstTempList
									= lstDuppScopeIdentifier[ iScope ];

						if ( lstTempList.Count >1 )
						{
							if ( iScope == 0 )
							{
								p_sbErr.Append("More than 1 Default Identifiers defined for Keywords ");
							}
							else
							{
								p_sbErr.Append("More than 1 Scope Identifiers defined for Scope " + iScope + " for Keywords ");
							}

							foreach( string strKeyword in lstTempList )
							{
								p_sbErr.Append( strKeyword + ", ");
							}
							// Removes the trailing ", " left after the last keyword, before the
							// closing period is added.
							p_sbErr.Remove( p_sbErr.Length-2, 2 );

							p_sbErr.AppendLine(".");
						}
					}	// Sub-scope.
				}

			}
			catch(Exception exc)
			{
				res						+= new Result( this, 499, ResultSeverity.Error, "Exception in CheckDuplicateIdentifiers(). " + exc.Message );
			}

			return res;
		}

		/// <summary>
		/// Checks the required attributes.
		/// </summary>
		private Result CheckRequiredAttributes( ref System.Text.StringBuilder p_sbErr )
		{
			Result res							= Welririx.Core.Result.Success;

			try
			{
				// Check for File Type.
				if ( this.FileType == 0 )
				{
					p_sbErr.AppendLine("File Type is not defined.");
				}

				// Check for Delimiter for Delimited File.
				if ( this.FileType == DataFileType.Delimited && this.ColumnDelimiter == "" )
				{
					p_sbErr.AppendLine("Column Delimiter is not defined.");
				}

				// Check for the required attributes of the actors.
				foreach( ImportActor objImportActor in this.TemplateActors )
				{
					if ( objImportActor.ActorID == "" )
					{
						p_sbErr.AppendLine("ActorID is not defined for Actor having moniker " + objImportActor.Moniker + ".");
					}
					if ( objImportActor.Moniker == "" )
					{
						p_sbErr.AppendLine("Moniker is not defined for Actor " + objImportActor.ActorID + ".");
					}
					if ( objImportActor.IsDefaultActor && objImportActor.DefaultActorCollectionMoniker == "" )
					{
						p_sbErr.AppendLine("Collection Moniker is not defined for Default Actor " + objImportActor.ActorID + ".");
					}
				}

				// Check for Start Position fo Fixed Length File.
				if ( this.FileType == DataFileType.FixedLength )
				{
					foreach ( ColumnInfo objColInfo in this.ColumnInfoCollection )
					{
						// Only 0 is caught here, even though the message also mentions negative
						// values.
						if ( objColInfo.StartPosition == 0 )
						{
							p_sbErr.AppendLine("Either Start Position not defined or its value is 0 or less for Keyword " + objColInfo.Keyword + ".");
						}
					}
				}
			}
			catch(Exception exc)
			{
				res						+= new Result( this, 499, ResultSeverity.Error, "Exception in CheckRequiredAttributes(). " + exc.Message );
			}

			return res;
		}

		/// <summary>
		/// Check for missing Actor and Scope Identifiers.
		/// </summary>
		private Result CheckMissingActorsAndScopeIdentifier( ref System.Text.StringBuilder p_sbErr )
		{
			Result res							= Welririx.Core.Result.Success;

			try
			{
				//Loop through through the columns
				int[] aScopeIdentifier			= new int[ m_iLowestScope ];

				foreach( ColumnInfo objColInfo in this.ColumnInfoCollection )
				{
					string strMoniker			= objColInfo.Moniker;

					// The second argument to Exists is true here (moniker lookup) and false when
					// actors are added (ActorID lookup).
					if( !objColInfo.Skip && !this.TemplateActors.Exists( strMoniker, true))
					{
						string strKeywordType	= "Keyword";
						if ( objColInfo.DKWRules != null )
						{
							strKeywordType		= "Derived Keyword";
						}

						p_sbErr.AppendLine("No Actor is defined for the " + strKeywordType + " " + objColInfo.Keyword + ".");
						// Only the first column without an actor is reported.
						break;
					}

					if( objColInfo.IsScopeIdentifier )
					{
						aScopeIdentifier[ objColInfo.Scope ] ++;
					}
				}
			}
			catch(Exception exc)
			{
				res						+= new Result( this, 499, ResultSeverity.Error, "Exception in CheckMissingActorsAndScopeIdentifier(). " + exc.Message );
			}

			return res;
		}

		/// <summary>
		/// Check for correct property read/write for BOs and rel property.
		/// </summary>
		private Result CheckPropertyReadWrite( ref System.Text.StringBuilder p_sbErr )
		{
			Result res							= Welririx.Core.Result.Success;

			try
			{
				// Rel Property of COLLECTION,ITERATOR and OBJECT actors.
				foreach( ImportActor objTempActor in m_objTemplateActors )
				{
					if ( objTempActor.PropertyForRelation != "" )
					{
						string strParentActorID		= objTempActor.ParentActorID;
						ImportActor objParentActor	= null;
						// An actor with a relationship property is expected to name a parent
						// ActorID found in the collection; otherwise the next line throws and is
						// reported by the catch below.
						m_objTemplateActors.GetActorByID( strParentActorID, out objParentActor );

						PropertyInfo objTempPropInfo= GetPropertyInfo( objParentActor.Moniker,
							objTempActor.PropertyForRelation, ref m_htBOPool );

						// Check for read on rel property and the target property.
						if( !objTempPropInfo.CanRead )
						{
							p_sbErr.AppendLine("Relationship property " + objTempActor.PropertyForRelation.ToUpper()
								+ " of parent actor " + objParentActor.ActorID + ", by which actor " + objTempActor.ActorID + " is related, is not readable.");
							// Stops at the first unreadable or unwritable property, so only one
							// such reason reaches the message.
							return res;
						}

						// Write on Rel Property, would be checked seperately for COLLECTION actors.
						if ( objTempActor.ActorType == ImportBase.ImportActorType.COLLECTION )
						{
							// For a collection, initialize it.
							// if property is not writable.
							objTempActor.IsRelatedCollectionPropertyWritable=
								objTempPropInfo.CanWrite;
							// A read-only collection property is still accepted when a new parent
							// component already returns a collection object for it.
							if( !objTempPropInfo.CanWrite )
							{
								// Try loading the parent BO and the collection object.
								Business.IComponent objComponent =
									ServerApplication.NewComponent( objParentActor.Moniker, this.UserInfo );

								Business.IComponentCollection objCollection = 
									(Business.IComponentCollection) objComponent.GetProperty(
									objTempActor.PropertyForRelation );

								if( objCollection == null )
								{
									p_sbErr.AppendLine("Relationship Property " + objTempActor.PropertyForRelation.ToUpper()
										+ " of parent actor " + objParentActor.ActorID + ", by which actor " + objTempActor.ActorID + " is related by collection, is not writable and also cannot be loaded from parent actor.");
								}
							}
						}
						else if( !objTempPropInfo.CanWrite )
						{
							p_sbErr.AppendLine("Relationship property " + objTempActor.PropertyForRelation.ToUpper()
								+ " of parent actor " + objParentActor.ActorID + ", by which actor " + objTempActor.ActorID + " is related, is not writable.");
							return res;
						}

					}
				}

				// Check for Column Keyword Properties.
				foreach ( ColumnInfo objTempColumnInfo in m_objColumnInfoCollection )
				{
					if ( !objTempColumnInfo.Skip )
					{
						PropertyInfo objTempPropInfo= objTempColumnInfo.BOPropertyInfo;
						if( !objTempPropInfo.CanRead )
						{
							p_sbErr.AppendLine("Property that Keyword " + objTempColumnInfo.Keyword + " refers to is not readable.");
							return res;
						}
						if( !objTempPropInfo.CanWrite )
						{
							p_sbErr.AppendLine("Property that Keyword " + objTempColumnInfo.Keyword + " refers to is not writeable.");
							return res;
						}
					}
				}
			}
			catch(Exception exc)
			{
				res						+= new Result( this, 499, ResultSeverity.Error, "Exception in CheckPropertyReadWrite(). " + exc.Message );
			}

			return res;
		}

		#endregion Private Methods
	}
}
