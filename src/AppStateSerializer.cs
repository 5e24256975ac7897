/*
 * Saves and loads an object graph as a single BinaryFormatter file and removes such a file.
 * WriteToBinaryFile creates or truncates the target before writing, and ReadFromBinaryFile opens
 * an existing file and casts the result to T. RemoveBinaryFile first copies any existing file to a
 * .old backup, replacing an earlier backup, and then deletes it.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class AppStateSerializer
{
    public static void WriteToBinaryFile<T>(string filePath, T objectToWrite)
    {
        using (Stream stream = File.Open(filePath, FileMode.Create))
        {
            var binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(stream, objectToWrite);
        }
    }

    public static T ReadFromBinaryFile<T>(string filePath)
    {
        using (Stream stream = File.Open(filePath, FileMode.Open))
        {
            var binaryFormatter = new BinaryFormatter();
            return (T)binaryFormatter.Deserialize(stream);
        }
    }

    public static void RemoveBinaryFile(string filePath)
    {
        if (File.Exists(filePath))
        {
            File.Copy(filePath, filePath + ".old", true);
        }

        File.Delete(filePath);
    }
}
