/*
 * Loads protected Python scripts kept as encrypted .bfx files and defines the contract for the
 * engine that runs them, plus simple logging under the user's roaming application data. ReadBytes
 * checks the header and decrypts with AES-GCM, ReadText turns the result into UTF-8 text without a
 * leading BOM, and SourceText neutralises the encoding cookie. Log.Info appends timestamped lines
 * to one shared log, while Log.Erro writes each error to its own report file and records that
 * file's path through Info.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.Revit.UI;

namespace LansaVex.Host {

public interface IBfEngine
{
    void Initialize(string baseDir, string extRoot);
    int Run(string scriptPath, ExternalCommandData data, out string message);
    void RunHook(string scriptPath, object sender, object args, object doc);
}

public static class Bfx
{
    static readonly Regex Cookie = new Regex(@"^[ \t\f]*#.*?coding[:=][ \t]*[-\w.]+", RegexOptions.Compiled);

    // Converte UTF-8 para UTF-8, apenas trocando a cookie por "#" --> alinha linhas com o .py original
    public static string SourceText(string path)
    {
        string[] lines = ReadText(path).Replace("\r\n", "\n").Split('\n');
        // Python only honours a coding cookie on the first two lines, so later matches are left
        // untouched.
        for (int i = 0; i < Math.Min(2, lines.Length); i++)
            if (Cookie.IsMatch(lines[i])) lines[i] = "#";
        return string.Join("\n", lines);
    }

    public static byte[] ReadBytes(string path)
    {
        byte[] raw = System.IO.File.ReadAllBytes(path);
        // Layout: a 4-byte BFX1 marker, a 12-byte nonce at offset 4, a 16-byte tag at offset 16,
        // then ciphertext from offset 32, so a 32-byte file decrypts to empty content.
        if (raw.Length < 32 || raw[0] != 'B' || raw[1] != 'F' || raw[2] != 'X' || raw[3] != '1')
            throw new System.IO.InvalidDataException("Arquivo protegido inválido: " + System.IO.Path.GetFileName(path));
        byte[] nonce = new byte[12]; byte[] tag = new byte[16];
        byte[] ct = new byte[raw.Length - 32];
        Buffer.BlockCopy(raw, 4, nonce, 0, 12);
        Buffer.BlockCopy(raw, 16, tag, 0, 16);
        Buffer.BlockCopy(raw, 32, ct, 0, ct.Length);
        byte[] data = new byte[ct.Length];
        // Decrypt throws if the tag does not verify, so a tampered file or wrong key never yields
        // data.
        using (var g = new AesGcm(Licenca.ChaveConteudo(), 16))
            g.Decrypt(nonce, ct, tag, data);
        return data;
    }

    public static string ReadText(string path)
    {
        string s = new UTF8Encoding(false).GetString(ReadBytes(path));
        // A leading U+FEFF is removed by hand because GetString keeps it in the decoded text.
        if (s.Length > 0 && s[0] == '\uFEFF') s = s.Substring(1);
        return s;
    }

    // True se existir a versão protegida do script (.py.bfx).
    public static bool Exists(string pyPath) { return System.IO.File.Exists(pyPath + ".bfx"); }
}

public static class Log
{
    public static string Pasta
    {
        get
        {
            string p = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LansaVex", "Relatorios");
            // Creation failures are ignored; later writes then fail inside their own empty catch
            // blocks.
            try { System.IO.Directory.CreateDirectory(p); } catch { }
            return p;
        }
    }
    static string Arquivo { get { return System.IO.Path.Combine(Pasta, "LansaVex_ARQ.log"); } }

    public static void Info(string msg)
    {
        try { System.IO.File.AppendAllText(Arquivo, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | " + msg + Environment.NewLine, Encoding.UTF8); }
        catch { }
    }

    /// <summary>
    /// A null exception gives an empty detail text.
    /// </summary>
    public static string Erro(string contexto, Exception ex) { return Erro(contexto, ex == null ? "" : ex.ToString() ?? ""); }

    public static string Erro(string contexto, string detalhe)
    {
        // Nome com resolução de um segundo: outro erro no mesmo segundo ganha _2, _3... em vez de sobrescrever.
        string nome = System.IO.Path.Combine(Pasta, "LansaVex_ARQ_Erro_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
        string arq = nome + ".txt";
        // If nome.txt and nome_2.txt already exist, the loop settles on nome_3.txt.
        for (int n = 2; System.IO.File.Exists(arq); n++) arq = nome + "_" + n + ".txt";
        try { System.IO.File.WriteAllText(arq, "LansaVex ARQ 1.2.1" + "\r\n" + contexto + "\r\n\r\n" + detalhe, Encoding.UTF8); } catch { }
        Info("ERRO | " + contexto + " | " + arq);
        return arq;
    }
}

}
