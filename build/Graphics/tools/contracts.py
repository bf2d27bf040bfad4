# usage: contracts.py [Slice] ; run from the repository root.
# What the compiler does not see and DataContractSerializer refuses when a screen is read or written
# (InvalidDataContractException): a class whose joined pieces give two fields one data member name, or
# two methods one serialization callback ([OnDeserialized] etc.). Looks at the files the Graphics props
# build (without their '#if false' blocks); with a slice name, only at classes one of whose files is in
# that slice's props. The class of a line is the last 'class X' above it, so nested classes can mislead.
import collections, glob, re, sys

ROOT = '$(RepoRoot)'
sl = sys.argv[1] if len(sys.argv) > 1 else None
built, mine = [], set()
for p in sorted(glob.glob('build/Graphics/parts/009_Graphics*.props')):
    for l in open(p):
        if '<!--' in l:
            continue
        m = re.search(r'<Compile Include="\$\(RepoRoot\)([^"]+\.cs)"', l)
        if m:
            built.append(m.group(1))
            if sl and p.endswith('.' + sl + '.props'):
                mine.add(m.group(1))


def live_lines(fn):
    depth = skip = 0
    for i, l in enumerate(open(fn, errors='replace').read().split('\n'), 1):
        s = l.strip()
        if s.startswith('#if'):
            depth += 1
            if skip == 0 and s.startswith('#if false'):
                skip = depth
                continue
        elif s.startswith('#endif'):
            if skip == depth:
                skip = 0
                depth -= 1
                continue
            depth -= 1
        if not skip and not s.startswith('//'):
            yield i, l


found = collections.defaultdict(list)
for fn in built:
    ns, cls, pending = '', None, None
    for i, l in live_lines(fn):
        s = l.strip()
        m = re.match(r'namespace\s+([\w.]+)', s)
        if m:
            ns = m.group(1) + '.'
        m = re.search(r'\b(class|struct)\s+(\w+)', l)
        if m:
            cls = ns + m.group(2)
        for cb in ('OnDeserialized', 'OnDeserializing', 'OnSerializing', 'OnSerialized'):
            if re.search(r'\[\s*' + cb + r'(Attribute)?\s*(\(\s*\))?\s*\]', l):
                found[(cls, '[' + cb + ']')].append(f'{fn}:{i}')
        m = re.search(r'\[\s*DataMember\s*(\((.*?)\))?\s*\]\s*(.*)', l)
        if m:
            n = re.search(r'Name\s*=\s*("([^"]*)"|nameof\((\w+)\))', m.group(2) or '')
            if n:
                found[(cls, n.group(2) or n.group(3))].append(f'{fn}:{i}')
            elif m.group(3).strip():
                f = re.search(r'(\w+)\s*(=|;|\{|$)', m.group(3))
                if f:
                    found[(cls, f.group(1))].append(f'{fn}:{i}')
            else:
                pending = (fn, i)
            continue
        if pending and s and not s.startswith('['):
            f = re.search(r'(\w+)\s*(=[^>]|;|\{|$)', s)
            if f:
                found[(cls, f.group(1))].append(f'{pending[0]}:{pending[1]}')
            pending = None

for (cls, name), places in sorted(found.items(), key=lambda kv: str(kv[0])):
    if len(places) > 1 and (not sl or any(p.split(':')[0] in mine for p in places)):
        print(f'{cls}\t{name}\t' + ' '.join(places))
