/*
 * Checks the host side of the add-in. Bfx must reject malformed files with InvalidDataException
 * and well-formed but unlicensed files with UnauthorizedAccessException. Log.Erro must write a
 * report under XDG_CONFIG_HOME and add a line to the shared log. App.OnStartup must build one tab,
 * one panel and one button bound to the generated command class.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Autodesk.Revit.UI;
using LansaVex.Host;
using Xunit;

public class HostTests
{
    static string Arquivo(string conteudo)
    {
        string arq = Path.GetTempFileName();
        File.WriteAllText(arq, conteudo);
        return arq;
    }

    [Theory]
    [InlineData("BFX1curto")]
    [InlineData("XFX1 e trinta e dois bytes ou mais, sem a marca")]
    public void BfxRecusaArquivoMalformado(string conteudo)
    {
        // One string keeps the BFX1 start but has only nine characters; the other is longer but
        // starts with XFX1. Both must fail with InvalidDataException.
        Assert.Throws<InvalidDataException>(() => Bfx.ReadBytes(Arquivo(conteudo)));
    }

    [Fact]
    public void BfxBemFormadoRecusadoPelaLicenca()
    {
        // The BFX1 start plus 60 filler characters gets past the format check, so the
        // UnauthorizedAccessException must come from the licence step.
        string arq = Arquivo("BFX1" + new string('x', 60));
        Assert.Throws<UnauthorizedAccessException>(() => Bfx.SourceText(arq));
    }

    [Fact]
    public void LogErroGravaRelatorioEAnotaNoLog()
    {
        string dados = Directory.CreateTempSubdirectory().FullName;
        // With XDG_CONFIG_HOME pointed at a fresh temporary folder, the report path must fall
        // inside that folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dados);
        string rel = Log.Erro("Erro no comando X", "Traceback: falhou");
        Assert.StartsWith(dados, rel);
        string texto = File.ReadAllText(rel, Encoding.UTF8);
        Assert.Contains("Erro no comando X", texto);
        Assert.Contains("Traceback: falhou", texto);
        // The log line takes the form ERRO | message | report path.
        Assert.Contains("ERRO | Erro no comando X | " + rel, File.ReadAllText(Path.Combine(Log.Pasta, "LansaVex_ARQ.log")));
        // Um segundo erro no mesmo segundo não apaga o relatório do primeiro.
        Assert.NotEqual(rel, Log.Erro("Evento Y", "outro"));
        Assert.Contains("Traceback: falhou", File.ReadAllText(rel, Encoding.UTF8));
    }

    [Fact]
    public void OnStartupCriaAbaPainelEBotaoDoComando()
    {
        var ui = new UIControlledApplication();
        Assert.Equal(Result.Succeeded, new App().OnStartup(ui));
        Assert.Equal(new[] { "LansaVex" }, ui.Abas);
        var painel = Assert.Single(ui.Paineis);
        Assert.Equal(("LansaVex", "Pranchas"), (painel.Aba, painel.Name));
        var botao = Assert.Single(painel.Itens);
        Assert.Equal("Alterar Categoria", botao.Text);
        // The button's AssemblyName path and ClassName must resolve, through LoadFrom, to the very
        // Type this test references.
        Assert.Same(typeof(Cmd_LansaVex_tab_08_Pranchas_04_Alterar_Categoria), Assembly.LoadFrom(botao.AssemblyName).GetType(botao.ClassName));
    }
}
