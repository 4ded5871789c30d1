/*
 * Saves and loads block models. BlockWriter turns a BlockContainer into bytes, BlockReader checks
 * those bytes and parses them into a fresh container, BlockIO moves the bytes to and from disk,
 * and BlockUtil lists the saved models under the app's data folder. Writer and reader share
 * BlockFormat.MAGIC and the 16-cube cell index of BlockContainer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BlkEdit
{
    /// <summary>
    /// A model file: the magic "BLK1", the block count, then each block's cell index and color,
    /// all little-endian 32-bit integers.
    /// </summary>
    public static class BlockFormat
    {
        public const string Extension = "blk";
        internal const string MAGIC = "BLK1";

        /// <summary>
        /// A model read from a file.
        /// </summary>
        public class Data
        {
            public readonly BlockContainer Blocks = new BlockContainer();
        }
    }

    public static class BlockWriter
    {
        public static byte[] Write(BlockContainer blocks)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // The byte[] overload writes the four ASCII bytes raw, with no length prefix,
                // which is the layout the reader expects.
                writer.Write(Encoding.ASCII.GetBytes(BlockFormat.MAGIC));
                // The count goes first so the reader knows how many pairs follow; it is the
                // container's entry count, which matches the pairs written next.
                writer.Write(blocks.Count);
                // Blocks come in ascending cell order, so the same model always gives the same
                // bytes.
                foreach (KeyValuePair<int, int> block in blocks.Blocks)
                {
                    writer.Write(block.Key);
                    writer.Write(block.Value);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }
    }

    public static class BlockReader
    {
        /// <summary>
        /// Throws InvalidDataException when the bytes are not a whole model file.
        /// </summary>
        public static BlockFormat.Data Read(byte[] bytes)
        {
            BlockFormat.Data data = new BlockFormat.Data();
            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
                {
                    // ReadBytes returns fewer bytes near the end instead of throwing, so a file
                    // shorter than four bytes fails here as not a model rather than as cut short.
                    if (Encoding.ASCII.GetString(reader.ReadBytes(BlockFormat.MAGIC.Length)) != BlockFormat.MAGIC)
                    {
                        throw new InvalidDataException("Not a block model file.");
                    }
                    // A count of zero or less reads no blocks and gives an empty model; any bytes
                    // after the last block are ignored.
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        int cellIndex = reader.ReadInt32();
                        int color = reader.ReadInt32();
                        // Valid indices run from 0 to 4095 (16 × 16 × 16); the color is kept as
                        // read without a check, and a repeated cell index keeps its later color.
                        if (cellIndex < 0 || cellIndex >= BlockContainer.SIZE * BlockContainer.SIZE * BlockContainer.SIZE)
                        {
                            throw new InvalidDataException("Block outside the chunk: " + cellIndex);
                        }
                        data.Blocks.SetBlockAt(cellIndex, color);
                    }
                }
            }
            catch (EndOfStreamException e)
            {
                // This is reached when the file ends inside the count or inside a pair.
                throw new InvalidDataException("Block model file is cut short.", e);
            }
            return data;
        }
    }

    public static class BlockIO
    {
        public static byte[] ReadFile(string path)
        {
            return File.ReadAllBytes(path);
        }

        public static void WriteFile(string path, byte[] bytes)
        {
            // Creates the folder, such as Models under persistentDataPath, on the first save.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }
    }

    public static class BlockUtil
    {
        public static string UserFileRootPath
        {
            get { return Path.Combine(Application.persistentDataPath, "Models"); }
        }

        /// <summary>
        /// Adds the saved model files, oldest first, so a new model goes to the end and the saved
        /// model index keeps meaning the same file.
        /// </summary>
        public static void GetUserBlockFilePaths(List<string> paths)
        {
            if (!Directory.Exists(UserFileRootPath))
            {
                return;
            }
            // Appends to the caller's list without clearing it; files with the same creation time
            // are ordered by ordinal path, so the order is the same on each call.
            paths.AddRange(Directory.GetFiles(UserFileRootPath, "*." + BlockFormat.Extension)
                .OrderBy(File.GetCreationTimeUtc)
                .ThenBy(path => path, StringComparer.Ordinal));
        }
    }
}
