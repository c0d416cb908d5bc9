/*
 * Keeps a best time and a medal for each level, plus three progress counters, and stores them in a
 * binary save file. A value of -1 in Times or Medals means the level has no result yet.
 * GetTotalTime and GetLevelsCompleted skip any negative time. Save writes the fields in the same
 * order that Load reads them, so the two methods must be changed together. Both return early when
 * PlayerIndexExtensions.CanSaveOrLoadGame() is false, and the in-memory values stay as they are.
 */
using System;

using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Cars
{
    public class BestTimeInfo
    {
        /// <summary>
        /// Index i of Times and Medals is one level's slot. Defines.NUM_LEVELS also sets how many
        /// records Load and Save expect in the file.
        /// </summary>
        public float[] Times = new float[Defines.NUM_LEVELS];
        public int[] Medals = new int[Defines.NUM_LEVELS];

        public int NextCar;
        public int NextWheel;
        public int HintsCompleted;

        // Constructor
        public BestTimeInfo()
        {
            NextCar = 0;
            NextWheel = 0;
            HintsCompleted = 0;

            // Every level starts at -1, so a new player has a total time of 0 and no levels
            // completed.
            for (int i = 0; i < Defines.NUM_LEVELS; i++)
            {
                Times[i] = -1f;
                Medals[i] = -1;
            }
        }
        public void Load()
        {
            if (!PlayerIndexExtensions.CanSaveOrLoadGame())
                return;

            // Open the container for reading.
            using StorageContainer container = G.OpenContainer(G.StorageDevice, Defines.CONTAINER_NAME);

            // Check to see whether the save exists.
            if (container.FileExists(Defines.BEST_TIMES_FILE_NAME))
            {
                // Open the file.
                Stream stream = container.OpenFile(Defines.BEST_TIMES_FILE_NAME, FileMode.Open, FileAccess.Read);

                using BinaryReader reader = new BinaryReader(stream);

                // Layout: three Int32 counters, then one (double time, Int32 medal) pair per
                // level. If the file does not exist, the constructor's defaults remain.
                NextCar = reader.ReadInt32();
                NextWheel = reader.ReadInt32();
                HintsCompleted = reader.ReadInt32();

                for (int i = 0; i < Defines.NUM_LEVELS; i++)
                {
                    // Times are stored as doubles and narrowed back to float here.
                    Times[i] = (float)reader.ReadDouble();
                    Medals[i] = reader.ReadInt32();
                }

                reader.Close();
            }

            // Dispose of the container.
            container.Dispose();
        }
        public void Save()
        {
            if (!PlayerIndexExtensions.CanSaveOrLoadGame())
                return;

            // Open the container for writing.
            StorageContainer container = G.OpenContainer(G.StorageDevice, Defines.CONTAINER_NAME);
            
            // Then just overwrite the exisiting data. Not delete, as might have a race condition.
            Stream stream = container.CreateFile(Defines.BEST_TIMES_FILE_NAME);

            BinaryWriter writer = new BinaryWriter(stream);

            writer.Write(NextCar);
            writer.Write(NextWheel);
            writer.Write(HintsCompleted);

            for (int i = 0; i < Defines.NUM_LEVELS; i++)
            {
                // Each level record is 12 bytes (8 for the double, 4 for the int) after a 12-byte
                // header. With 10 levels the file is 12 + 120 = 132 bytes.
                writer.Write((double)Times[i]);
                writer.Write(Medals[i]);
            }

            writer.Close();

            // Dispose of the container.
            container.Dispose();
        }
        /// <summary>
        /// Sums only times of zero or more. For example, {30.5, -1, 12} gives 42.5.
        /// </summary>
        public float GetTotalTime()
        {
            float ret = 0.0f;

            for (int i = 0; i < Defines.NUM_LEVELS; i++)
            {
                if (Times[i] >= 0)
                    ret += Times[i];
            }

            return ret;
        }
        /// <summary>
        /// Counts levels whose time is zero or more. {30.5, -1, 12} gives 2, and a time of exactly
        /// 0 counts as completed.
        /// </summary>
        public int GetLevelsCompleted()
        {
            int ret = 0;

            for (int i = 0; i < Defines.NUM_LEVELS; i++)
            {
                if (Times[i] >= 0)
                    ret++;
            }

            return ret;
        }
    }
}
