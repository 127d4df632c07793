# _bfboot: módulo de arranque do PyEngine. Prepara o estado de cada comando ou hook e o desfaz em end_run.
# Só módulos embutidos e .NET (a biblioteca padrão não é distribuída).
import sys
import builtins
from System.IO import Path

_nada = object()
_pilha = []  # um (pasta, builtins anteriores) por begin_run/begin_hook ainda aberto


def _comeca(script, nomes):
    pasta = Path.GetDirectoryName(script)
    sys.path.insert(0, pasta)
    _pilha.append((pasta, dict((k, getattr(builtins, k, _nada)) for k in nomes)))
    for k in nomes:
        setattr(builtins, k, nomes[k])


def begin_run(app, script):
    _comeca(script, {'__revit__': app})


def begin_hook(sender, args, doc, script):
    _comeca(script, {'__eventsender__': sender, '__eventargs__': args, '__eventdoc__': doc})


def end_run():
    if not _pilha:
        return
    pasta, antes = _pilha.pop()
    if pasta in sys.path:
        sys.path.remove(pasta)
    for k in antes:
        if antes[k] is _nada:
            delattr(builtins, k)
        else:
            setattr(builtins, k, antes[k])


def run_main(script, src, app, data):
    # SystemExit passa adiante: o PyEngine a torna 1 (Cancelado).
    g = {'__file__': script, '__name__': '__main__', '__revit__': app, '__commandData__': data}
    exec(compile(src, script, 'exec'), g)
