/*
 * Reads a tab-separated file from disk, resolved against the current working directory, and turns
 * it into either a list of row ArrayLists or a JArray of objects keyed by the header row,
 * converting cells to numbers, booleans or text. The public entry points store the caller's
 * collection and callbacks in fields. loadFileByLocal then reads the whole file synchronously and
 * hands the text to the matching parser, which fills that collection in place and calls
 * onComplete. Each call overwrites the stored fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Quantum.Core.Loaders
{
    public class TsvLoader
    {
        /// <summary>
        /// Points at the caller's own list, so parsed rows land in it directly.
        /// </summary>
        private List<ArrayList> array2D;
        private JArray jsonData;
        private Action onComplete;
        private Action onError;
        public TsvLoader()
        {

        }

        /// <summary>
        /// The caller's list is stored and filled in place; the _array2D reference itself is never
        /// reassigned.
        /// </summary>
        public void toArrayList(string _tsvURL, ref List<ArrayList> _array2D, Action _onComplete, Action _onError, bool _includeHeader = true, bool _toStringAll = false)
        {
            this.array2D = _array2D;
            this.onComplete = _onComplete;
            this.onError = _onError;
            loadFileByLocal(_tsvURL, onCompleteLoadTSV, onErrorLoadTSV, _includeHeader, _toStringAll);
        }

        public void toJArray(string _tsvURL, ref JArray _jArray, Action _onComplete, Action _onError, bool _toStringAll = false)
        {
            this.jsonData = _jArray;
            this.onComplete = _onComplete;
            this.onError = _onError;
            // The JSON form always treats the first line as the header and uses it for keys.
            loadFileByLocal(_tsvURL, onCompleteLoadTSVToJArray, onErrorLoadTSV, true, _toStringAll);
        }

        /// <summary>
        /// The file is read synchronously, so the returned task is normally already finished when
        /// this returns. An exception thrown while parsing escapes from this call itself rather
        /// than faulting the task.
        /// </summary>
        public Task<JArray> toJArrayAsync(string _tsvURL, bool _toStringAll = false)
        {
            var tcs = new TaskCompletionSource<JArray>();
            JArray rawData = new JArray();
            this.toJArray(_tsvURL, ref rawData, () =>
            {
                tcs.TrySetResult(rawData);
            }, () =>
            {
                // The error text is dropped, and the task faults with a plain Exception.
                tcs.TrySetException(new Exception());
            }, _toStringAll);
            return tcs.Task;
        }

        private void loadFileByLocal(string _filePath, Action<string, bool, bool> _onComplete, Action<string> _onError = null, bool _includeHeader = true, bool _toStringAll = false)
        {
            string rawData = "";
            // Path.Combine returns _filePath unchanged when it is already absolute.
            string path = Path.Combine(Directory.GetCurrentDirectory(), _filePath);

            if (File.Exists(path))
            {
                FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                StreamReader streamReader = new StreamReader(fileStream);
                rawData = streamReader.ReadToEnd();
                streamReader.Close();
                fileStream.Close();
            }
            else
            {
                Debug.LogWarning("load file by local: " + _filePath + " tidak ditemukan!");

                if (_onError != null)
                {
                    _onError("load file by local: " + _filePath + " tidak ditemukan!");
                }
                return;
            }

            if (_onComplete  != null)
            {
                // Only reached when the file exists; an empty file passes an empty string on to
                // the parser.
                _onComplete(rawData, _includeHeader, _toStringAll);
            }
        }

        /// <summary>
        /// Runs as a coroutine that yields until the request ends, then reports the text or the
        /// error through the same callback shapes that loadFileByLocal uses.
        /// </summary>
        private IEnumerator waitForRequest(string _uri, Action<string, bool, bool> _onComplete, Action<string> _onError = null, bool _includeHeader = true, bool _toStringAll = false)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(_uri))
            {
                yield return www.SendWebRequest();

                switch (www.result)
                {
                    case UnityWebRequest.Result.Success:
                        if (_onComplete != null)
                        {
                            _onComplete(www.downloadHandler.text, _includeHeader, _toStringAll);
                        }

                        break;
                    case UnityWebRequest.Result.ConnectionError:
                    case UnityWebRequest.Result.DataProcessingError:
                    case UnityWebRequest.Result.ProtocolError:
                        if (_onError != null)
                        {
                            _onError("load file by URL error: " + www.error);
                        }
                        break;
                }
            }
        }

        private void onCompleteLoadTSV(string _args, bool _includeHeader, bool _toStringAll)
        {
            string[] lines = getLines(_args);
            int startIndex = (_includeHeader) ? 0 : 1;
            for (int i = 0; (i + startIndex) < lines.Length; i++)
            {
                string[] column = getSplittedColumns(lines[i + startIndex]);
                // Add new row
                if (this.array2D.Count <= i)
                {
                    this.array2D.Add(new ArrayList());
                }
                // Cells are overwritten in place, so a row or cell beyond what this file supplies
                // keeps whatever value it held before.
                for (int j = 0; j < column.Length; j++)
                {
                    var value = getConvertedResult(_toStringAll, column[j]);

                    // Add new column
                    if (this.array2D[i].Count <= j)
                    {
                        this.array2D[i].Add(value);
                    }
                    else
                    {
                        this.array2D[i][j] = value;
                    }
                }
            }

            if (this.onComplete != null)
            {
                this.onComplete();
            }
        }

        private static string[] getSplittedColumns(string _columns)
        {
            // StringSplitOptions.None keeps empty cells, so "a\t\tb" yields three columns with an
            // empty middle one.
            return _columns.Split(new string[] { "\t" }, StringSplitOptions.None);
        }

        private void onCompleteLoadTSVToJArray(string _args, bool _includeHeader, bool _toStringAll)
        {
            string[] lines = getLines(_args);
            List<string> columns = new List<string>();
            // For an empty file the lines are [""], so the header has a single empty key and no
            // rows are added.
            string[] header = getSplittedColumns(lines[0]);
            for (int i = 0; i < header.Length; i++)
            {
                columns.Add(header[i]);
            }

            for (int i = 1; i < lines.Length; i++)
            {
                string[] colvalue = getSplittedColumns(lines[i]);
                var obj = new JObject();
                for (int j = 0; j < colvalue.Length; j++)
                {
                    JToken value = getConvertedResult(_toStringAll, colvalue[j]);
                    // A row with more cells than the header throws ArgumentOutOfRangeException at
                    // columns[j], while a shorter row just omits the later keys. JObject.Add also
                    // throws if two header names repeat.
                    obj.Add(columns[j], value);
                }

                // Objects are appended after whatever the caller's JArray already holds.
                this.jsonData.Add(obj);
            }

            if (this.onComplete != null)
            {
                this.onComplete();
            }
        }

        /// <summary>
        /// Splits the file into lines.
        /// </summary>
        private static string[] getLines(string stringOfFile)
        {
            string[] lines = new string[1];
            // The line break that ends the last line starts no row of its own.
            stringOfFile = stringOfFile.TrimEnd('\r', '\n');
            // The file is split on CRLF if it contains one anywhere, so "a\r\nb\r\n" trims to
            // "a\r\nb" and gives ["a","b"]. A lone \n in such a file stays inside its line.
            if (stringOfFile.IndexOf("\r\n") != -1)
            {
                // files used /r/n
                lines = stringOfFile.Split(new string[] { "\r\n" }, StringSplitOptions.None);

            }
            else
            {
                // files used /n
                lines = stringOfFile.Split(new string[] { "\n" }, StringSplitOptions.None);
            }

            return lines;
        }

        private static JToken getConvertedResult(bool _toStringAll, string value)
        {
            JToken result = null;
            // Keeps every cell as text, so "007" stays "007" instead of becoming 7.
            if (_toStringAll)
            {
                result = value;
            }
            else
            {
                float f = 0;
                // Thousands separators and exponents are accepted, so "1,500" gives 1500 and "1e3"
                // gives 1000. Every number is stored as a float, so an integer above 16777216,
                // such as 16777217, comes back as 16777216.
                if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f))
                {
                    result = float.Parse(value, CultureInfo.InvariantCulture.NumberFormat);
                }
                else
                {
                    // Only lowercase spellings match, so "True" stays text.
                    if (value == "true")
                    {
                        result = true;
                    }
                    else if (value == "false")
                    {
                        result = false;
                    }
                    else if (value == "null")
                    {
                        // The word null is kept as the text "null", not as a JSON null.
                        result = "null";
                    }
                    else
                    {
                        result = value;
                    }
                }
            }

            return result;
        }

        private void onErrorLoadTSV(string _argsError)
        {
            // Without an onError callback the failure is neither logged here nor reported, beyond
            // the warning loadFileByLocal already logged.
            if (this.onError != null)
            {
                Debug.LogWarning("Error in Load TSV: " + _argsError);
                this.onError();
            }
        }
    }
}
