/*
 * Keeps a string-to-record-number index in a B+ tree file, which is loaded if it exists or created
 * empty. The constructor opens the tree at once. append commits after every insert, while
 * append_nocommit leaves the changes until Commit is called. GetFirstKey and GetNextKey walk the
 * keys in tree order. Close aborts the tree and ignores any error from doing so.
 */
using System.Collections;
using SimpleFile;
using System.IO;
using BplusDotNet;

namespace SimpleFile
{
    public class idx
    {
         string HPX_File;
         public BplusTreeLong IndexTree;
       
         public idx(string file)
        {
            HPX_File = file;
            Open();
        }
       
         public void Open()
         {
             Stream the_stream;
             if (File.Exists(HPX_File))
             {
                 the_stream = new FileStream(HPX_File, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                 allinserts = new Hashtable();
                 IndexTree = BplusTreeLong.SetupFromExistingStream(the_stream);
             }
             else
             {
                 the_stream = new FileStream(HPX_File, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                 // These node sizes apply only when the file is first created; an existing file
                 // keeps the sizes stored in it.
                 int maxLeafNodeKeys = 30;
                 int maxInteriorNodeKeys = 6;
                 allinserts = new Hashtable();
                 IndexTree = BplusTreeLong.InitializeInStream(the_stream, maxLeafNodeKeys, maxInteriorNodeKeys);
             }
         
         }
        static Hashtable allinserts = new Hashtable();
        static Hashtable lastcommittedinserts = new Hashtable();

         public void append(string val, long key)
        {
            // A duplicate value is made unique by appending the record number; for example,
            // inserting "SMITH" with key 42 when "SMITH" exists stores "SMITH42".
            bool found = IndexTree.ContainsKey(val);
            if (found == true)
                     {
                        string value = key.ToString();
                        val = val + value;
                     }
            
            IndexTree[val] = key;
            IndexTree.Commit();
         }
            
          public void append_nocommit(string val,  long key)
          {
                // Overwrites any existing entry for val and stays uncommitted until Commit runs.
                IndexTree[val] = key;

          }
         public void Commit()
         {
             IndexTree.Commit();
         }
         public string GetFirstKey()
         {
             return IndexTree.FirstKey(); 
         }
         public string GetNextKey(string currentkey)
         {
             return IndexTree.NextKey(currentkey);
         }

         /// <summary>
         /// Replaces IndexTree with a tree freshly loaded from the file before the lookup; returns
         /// -1 when val is absent.
         /// </summary>
         public long get_key(string val)
         {
             Open();
             if (IndexTree.ContainsKey(val))
             {
                 return IndexTree[val];
             }
             return -1;
         }

        

         public void reindex()
         {
         }
          public void Close()
         {
             try
             {
                 // Abort drops uncommitted changes; any exception it throws is caught and ignored.
                 IndexTree.Abort();
             }
             catch
             {

             }
         }
     }

}
