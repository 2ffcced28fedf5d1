using search_shared.String;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace search_shared.SearchFullText
{
  /// <summary>
  /// Defines a token, which defines a word in the index
  /// /// </summary>
  public class Token
  {
    /// <summary>
    /// Identifier of the token
    /// </summary>
    /// <value>
    /// The Identifier
    /// </value>
    public int ID { get; set; }

    /// <summary>
    /// Term frequency
    /// </summary>
    /// <value>
    /// The TF.
    /// </value>
    public int TF { get; set; }

    /// <summary>
    /// Document frequency of the token
    /// </summary>
    /// <value>
    /// The DF.
    /// </value>
    public int DF { get; set; }

    /// <summary>
    /// Term frequency. Invert Document Frequency
    /// </summary>
    /// <value>
    /// The TFIDF.
    /// </value>
    public float TFIDF { get; set; }

    /// <summary>
    /// Indexes of the markers in which the token is contained
    /// </summary>
    /// <value>
    /// The indexes of the markers in e corresponding corpus
    /// </value>
    public IList<int> MarkersID { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Token"/> class.
    /// </summary>
    public Token()
    {
      // Starting with an empty list lets ReadBinary append without a null check.
      MarkersID = new List<int>();
    }

    /// <summary>
    /// Writes the given token in the binary writer
    /// </summary>
    /// <param name="writer">BinaryWriter</param>
    public void WriteBinary(BinaryWriter writer)
    {
      // The binary format has no field tags, so this order must match ReadBinary exactly.
      writer.Write(this.ID);
      writer.Write(this.TF);
      writer.Write(this.DF);
      writer.Write(this.TFIDF);
              
      // The count prefix tells the reader how many marker IDs follow.
      writer.Write(this.MarkersID.Count);
      for (int i = 0; i < this.MarkersID.Count; i++)
      {
        writer.Write(this.MarkersID[i]);
      }
    }

    /// <summary>
    /// Reads a token in the given reader
    /// </summary>
    /// <param name="reader">BinaryReader of the corpus binary file</param>
    public void ReadBinary(BinaryReader reader)
    {
      this.ID       = reader.ReadInt32();
      this.TF       = reader.ReadInt32();
      this.DF       = reader.ReadInt32();
      this.TFIDF    = reader.ReadSingle();


      // Markers are appended to the existing MarkersID list rather than replacing it, so this
      // should be called on a fresh Token.
      int counter = reader.ReadInt32();

      for (int i = 0; i < counter; i++)
      {
        int marker = reader.ReadInt32();
        this.MarkersID.Add(marker);
      }
    }
  }

  /// <summary>
  /// A document is composed by tokens
  /// </summary>
  public class Document
  {
    /// <summary>
    /// Identifier of the document
    /// </summary>
    /// <value>
    /// The identifier
    /// </value>
    public string ID { get; set; }

    /// <summary>
    /// Tokens composing the document
    /// </summary>
    /// <value>
    /// The tokens.
    /// </value>
    public IList<Token> Tokens { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Document"/> class.
    /// </summary>
    public Document()
    {
      ID = string.Empty;
      Tokens = new List<Token>();
    }

    /// <summary>
    /// Writes the document in the given binary writer
    /// </summary>
    /// <param name="writer">BinaryWriter to the binary corpus .file</param>
    public void WriteBinary(BinaryWriter writer)
    {
      // BinaryWriter writes the string with a length prefix, which is what ReadString expects. A
      // null ID throws, which is why the constructor sets it to empty.
      writer.Write(this.ID);
      writer.Write(this.Tokens.Count);

      for (int i = 0; i < this.Tokens.Count; i++)
      {
        this.Tokens[i].WriteBinary(writer);
      }
    }
    
    /// <summary>
    /// Reads the document in the given binary writer
    /// </summary>
    /// <param name="reader">BinayReader of the corpus binary file</param>
    public void ReadBinary(BinaryReader reader)
    {
      this.ID           = reader.ReadString();        
      int tokensCounter = reader.ReadInt32();

      // The token list is replaced, unlike Token.ReadBinary, which appends.
      this.Tokens = new List<Token>();
      for (int i = 0; i < tokensCounter; i++)
      {
        Token t = new Token();
        t.ReadBinary(reader);
        this.Tokens.Add(t);
      }
    }
  }

  /// <summary>
  /// Tokenized documents belonging to a corpus
  /// </summary>
  public class Corpus
  {
    /// <summary>
    /// Tokens of all the documents
    /// </summary>
    /// <value>
    /// Tokens list
    /// </value>
    public IList<string> TokensName { get; set; }

    /// <summary>
    /// Markers of the corpus
    /// </summary>
    /// <value>
    /// Markers Lines
    /// </value>
    public IList<MarkerLine> Markers { get; set; }

    /// <summary>
    /// Documents of the corpus
    /// </summary>
    /// <value>
    /// The documents.
    /// </value>
    public IList<Document> Documents { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Corpus"/> class.
    /// </summary>
    public Corpus()
    {
      // Markers is left null here and must be assigned before WriteInStream is called.
      TokensName = new List<string>();
      Documents = new List<Document>();
    }

    /// <summary>
    /// Write all the information about the corpus in the given stream
    /// </summary>
    /// <param name="stream">Stream to write in</param>
    public void WriteInStream(Stream stream)
    {
      // Disposing the DeflateStream also closes the stream passed in, and the compressed data is
      // only complete once that disposal happens.
      using (DeflateStream dstr = new DeflateStream(stream, CompressionMode.Compress))
        using (BinaryWriter writer = new BinaryWriter(dstr))
        {
          //tokens
          writer.Write(TokensName.Count);
          // The three sections (tokens, then markers, then documents) must stay in the same order
          // as in ReadInStream.
          foreach (var token in TokensName)
          {
            writer.Write(token);
          }

          //markers
          writer.Write(Markers.Count);
          foreach (MarkerLine marker in Markers)
          {
            marker.WriteBinary(writer);
          }

          //documents
          writer.Write(Documents.Count);
          foreach (var document in Documents)
          {
            document.WriteBinary(writer);
          }
        }
    }

    /// <summary>
    /// Reads all the information in the given stream and fill the corpus' fields
    /// </summary>
    /// <param name="stream">Readable stream of the corpus</param>
    public void ReadInStream(Stream stream)
    {
      // The caller's stream is closed when this returns. A truncated stream makes the reader throw
      // EndOfStreamException partway through, leaving the lists partly filled.
      using (DeflateStream dstr = new DeflateStream(stream, CompressionMode.Decompress))
        using (BinaryReader reader = new BinaryReader(dstr))
        {
          //tokens
          int tokensNumber = reader.ReadInt32();

          TokensName = new List<string>();
          for (int i = 0; i < tokensNumber; i++)
          {
            TokensName.Add(reader.ReadString());
          }

          //markers
          int markersNumber = reader.ReadInt32();

          Markers = new List<MarkerLine>();
          for (int i = 0; i < markersNumber; i++)
          {
            MarkerLine m = new MarkerLine();
            m.ReadBinary(reader);
            Markers.Add(m);
          }

          //documents
          int docsNumber = reader.ReadInt32();

          Documents = new List<Document>();
          for (int i = 0; i < docsNumber; i++)
          {
            Document doc = new Document();
            doc.ReadBinary(reader);
            Documents.Add(doc);
          }
        }
    }
  }
}
