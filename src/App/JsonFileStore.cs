/*
 * Loads and saves one value of type T as JSON in a single file whose path is fixed at
 * construction, using Unity's JsonUtility and UTF-16 (Encoding.Unicode) text; each call opens and
 * closes its own stream.
 */
namespace App
{
    public class JsonFileStore<T>
    {
        private string myPath;

        public JsonFileStore(string path)
        {
            this.myPath = path;
        }

        public bool FileExists() => System.IO.File.Exists(this.myPath);

        public T Load()
        {
            System.IO.StreamReader reader = null;
            try
            {
                // Reading must use the same Encoding.Unicode that Save writes with, or the stored
                // JSON will not decode correctly.
                reader = new System.IO.StreamReader(this.myPath, System.Text.Encoding.Unicode);
                return UnityEngine.JsonUtility.FromJson<T>(reader.ReadToEnd());
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        public void Save(T value)
        {
            System.IO.StreamWriter writer = null;
            try
            {
                // Passing false overwrites any existing file instead of appending; ToJson with
                // true pretty-prints the output.
                writer = new System.IO.StreamWriter(this.myPath, false, System.Text.Encoding.Unicode);
                writer.WriteLine(UnityEngine.JsonUtility.ToJson(value, true));
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }
    }
}
