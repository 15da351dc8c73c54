// Stand-in for MotoSim's A2L (ASAP2) parser: reads, in the plainest form, what the program needs of a file:
// the MODULEs, their XCP_ON_CAN instances, EPK and ADDR_EPK, and each MEASUREMENT and CHARACTERISTIC with its data type,
// MATRIX_DIM, conversion and address. Everything else in the file is skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace MotoSim.Protocols.Xcp
{
    /// <summary>
    /// Reads the whole file, splits it into words and quoted strings with their line numbers, then
    /// walks the tokens once, keeping a stack of open /begin block kinds so that each /end must
    /// close the innermost one. A MODULE block builds an ASAPDevice, and its MEASUREMENT,
    /// CHARACTERISTIC and COMPU_METHOD blocks fill the device's dictionaries from fixed argument
    /// positions. Keywords such as MATRIX_DIM, ECU_ADDRESS, EPK, ADDR_EPK and
    /// TRANSPORT_LAYER_INSTANCE set fields on the open variable, module or CAN instance. When /end
    /// MODULE is reached, the device is wrapped in a view model with one Master instance plus one
    /// CAN instance per XCP_ON_CAN block. After the loop, each characteristic's data type is taken
    /// from the FNC_VALUES of its named RECORD_LAYOUT, or set to null when that layout is unknown.
    /// Malformed input raises FormatException naming the file and usually the line; cancellation is
    /// checked before each token, and progress is reported once per whole percent.
    /// </summary>
    internal static class A2LParser
    {
        private struct Token
        {
            public string Text;
            public int Line;
        }

        public static List<ASAPDeviceViewModel> Parse(string filePath, IProgress<A2LParserStatusReport> progress, CancellationToken cancellationToken)
        {
            string fileName = Path.GetFileName(filePath);
            progress?.Report(new A2LParserStatusReport(0, $"Reading {fileName}", true));
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException($"A2L file '{filePath}' does not exist.", filePath);
            }
            List<Token> tokens = Tokenize(File.ReadAllText(filePath), fileName);

            var devices = new List<ASAPDeviceViewModel>();
            var blocks = new Stack<string>();
            var layoutTypes = new Dictionary<string, string>();
            var deposits = new List<KeyValuePair<XCPVariable, string>>();
            var canInstances = new List<string>();
            ASAPDevice module = null;
            XCPVariable variable = null;
            string layout = null;
            int lastPercent = -1;
            int i = 0;

            Token Next()
            {
                if (i >= tokens.Count)
                {
                    throw new FormatException($"{fileName}: unexpected end of file.");
                }
                return tokens[i++];
            }
            FormatException Error(Token token, string message) => new FormatException($"{fileName} line {token.Line}: {message}");
            ASAPDevice Module(Token token) => module ?? throw Error(token, $"{token.Text} outside a MODULE.");
            uint Number(Token token)
            {
                string text = token.Text;
                bool hex = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase);
                if (!uint.TryParse(hex ? text.Substring(2) : text, hex ? NumberStyles.HexNumber : NumberStyles.None, CultureInfo.InvariantCulture, out uint value))
                {
                    throw Error(token, $"'{text}' is not a number.");
                }
                return value;
            }

            while (i < tokens.Count)
            {
                cancellationToken.ThrowIfCancellationRequested();
                int percent = 100 * i / tokens.Count;
                if (percent != lastPercent)
                {
                    lastPercent = percent;
                    progress?.Report(new A2LParserStatusReport(percent, $"Reading {fileName}", false));
                }

                Token token = Next();
                if (token.Text == "/begin")
                {
                    Token kind = Next();
                    blocks.Push(kind.Text);
                    switch (kind.Text)
                    {
                        case "MODULE":
                            module = new ASAPDevice(Next().Text);
                            canInstances.Clear();
                            break;
                        case "MEASUREMENT":
                            {
                                // Name LongIdentifier DataType Conversion Resolution Accuracy LowerLimit UpperLimit
                                string name = Next().Text;
                                Next();
                                string dataType = Next().Text;
                                variable = new XCPVariable(name, dataType, Next().Text, 0);
                                Module(kind).Measurements[name] = variable;
                                break;
                            }
                        case "CHARACTERISTIC":
                            {
                                // Name LongIdentifier Type Address Deposit MaxDiff Conversion LowerLimit UpperLimit
                                string name = Next().Text;
                                Next();
                                Next();
                                uint address = Number(Next());
                                string deposit = Next().Text;
                                Next();
                                variable = new XCPVariable(name, null, Next().Text, address);
                                deposits.Add(new KeyValuePair<XCPVariable, string>(variable, deposit));
                                Module(kind).Characteristics[name] = variable;
                                break;
                            }
                        case "COMPU_METHOD":
                            {
                                // Name LongIdentifier ConversionType Format Unit
                                string name = Next().Text;
                                Next();
                                Next();
                                Next();
                                Module(kind).ComputeMethods[name] = new CompuMethod(Next().Text);
                                break;
                            }
                        case "RECORD_LAYOUT":
                            layout = Next().Text;
                            break;
                        case "XCP_ON_CAN":
                            canInstances.Add(Module(kind).Name);
                            break;
                    }
                }
                else if (token.Text == "/end")
                {
                    Token kind = Next();
                    if (blocks.Count == 0 || blocks.Peek() != kind.Text)
                    {
                        throw Error(kind, blocks.Count == 0 ? $"/end {kind.Text} without /begin." : $"/end {kind.Text} closes /begin {blocks.Peek()}.");
                    }
                    blocks.Pop();
                    if (kind.Text == "MEASUREMENT" || kind.Text == "CHARACTERISTIC")
                    {
                        variable = null;
                    }
                    else if (kind.Text == "MODULE")
                    {
                        var device = new ASAPDeviceViewModel(module);
                        device.AddInstance(module.Name, XCPInstanceType.Master);
                        foreach (string instance in canInstances)
                        {
                            device.AddInstance(instance, XCPInstanceType.CAN);
                        }
                        devices.Add(device);
                        module = null;
                    }
                }
                else if (blocks.Count > 0)
                {
                    string block = blocks.Peek();
                    if (variable != null && (block == "MEASUREMENT" || block == "CHARACTERISTIC"))
                    {
                        if (token.Text == "MATRIX_DIM")
                        {
                            var dimensions = new List<int>();
                            while (i < tokens.Count && dimensions.Count < 3 && uint.TryParse(tokens[i].Text, NumberStyles.None, CultureInfo.InvariantCulture, out uint dimension))
                            {
                                dimensions.Add((int)dimension);
                                i++;
                            }
                            variable.MatrixDim = new MatrixDim(dimensions.ToArray());
                        }
                        else if (token.Text == "ECU_ADDRESS")
                        {
                            variable.Address = Number(Next());
                        }
                    }
                    else if (block == "RECORD_LAYOUT" && token.Text == "FNC_VALUES")
                    {
                        // FNC_VALUES Position DataType IndexMode AddressType
                        Next();
                        layoutTypes[layout] = Next().Text;
                    }
                    else if (block == "MOD_PAR" && token.Text == "EPK")
                    {
                        Module(token).Epk = Next().Text;
                    }
                    else if (block == "MOD_PAR" && token.Text == "ADDR_EPK")
                    {
                        Module(token).EpkAddress = Number(Next());
                    }
                    else if (block == "XCP_ON_CAN" && token.Text == "TRANSPORT_LAYER_INSTANCE")
                    {
                        canInstances[canInstances.Count - 1] = Next().Text;
                    }
                }
            }

            if (blocks.Count > 0)
            {
                throw new FormatException($"{fileName}: unexpected end of file inside /begin {blocks.Peek()}.");
            }
            if (devices.Count == 0)
            {
                throw new FormatException($"{fileName} is not an A2L file: it holds no MODULE.");
            }
            // A CHARACTERISTIC takes the data type of its RECORD_LAYOUT, which may come later in the file.
            foreach (var deposit in deposits)
            {
                layoutTypes.TryGetValue(deposit.Value, out string dataType);
                deposit.Key.DataType = dataType;
            }
            progress?.Report(new A2LParserStatusReport(100, $"Read {fileName}", false));
            return devices;
        }

        /// <summary>
        /// Splits A2L text into words and quoted strings (quotes removed), skipping comments.
        /// </summary>
        private static List<Token> Tokenize(string text, string fileName)
        {
            var tokens = new List<Token>();
            int line = 1;
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\n')
                {
                    line++;
                    i++;
                }
                else if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    if (end < 0)
                    {
                        throw new FormatException($"{fileName} line {line}: comment not closed.");
                    }
                    line += CountLines(text, i, end);
                    i = end + 2;
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
                {
                    while (i < text.Length && text[i] != '\n')
                    {
                        i++;
                    }
                }
                else if (c == '"')
                {
                    var value = new System.Text.StringBuilder();
                    int start = line;
                    i++;
                    while (true)
                    {
                        if (i >= text.Length)
                        {
                            throw new FormatException($"{fileName} line {start}: string not closed.");
                        }
                        if (text[i] == '\\' && i + 1 < text.Length || text[i] == '"' && i + 1 < text.Length && text[i + 1] == '"')
                        {
                            i++;
                        }
                        else if (text[i] == '"')
                        {
                            break;
                        }
                        if (text[i] == '\n')
                        {
                            line++;
                        }
                        value.Append(text[i++]);
                    }
                    i++;
                    tokens.Add(new Token { Text = value.ToString(), Line = start });
                }
                else
                {
                    int start = i;
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '"')
                    {
                        i++;
                    }
                    tokens.Add(new Token { Text = text.Substring(start, i - start), Line = line });
                }
            }
            return tokens;
        }

        private static int CountLines(string text, int start, int end)
        {
            int count = 0;
            for (int i = start; i < end; i++)
            {
                if (text[i] == '\n')
                {
                    count++;
                }
            }
            return count;
        }
    }
}
