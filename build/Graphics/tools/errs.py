#!/usr/bin/env python3
# usage: errs.py buildlog [slice-filter] ; prints per-slice counts, and with a slice the error codes/messages
import re,sys,glob,collections,os
root=os.path.abspath(os.path.join(os.path.dirname(__file__),'../../..'))+'/'
m={}
for f in glob.glob(root+'build/Graphics/parts/009_Graphics.*.props'):
    sl=f.split('009_Graphics.')[1][:-6]
    for l in open(f):
        x=re.search(r'Include="\$\(RepoRoot\)([^"]+)"',l)
        if x and not l.strip().startswith('<!--'):
            m[x.group(1)]=sl
            if x.group(1).endswith('.xaml'):
                m['build/Graphics/obj/Release/net10.0-windows/'+x.group(1).split('/')[-1][:-5]+'.g.cs']=sl
rx=re.compile(r'^(/[^(]+)\((\d+),(\d+)\): error (\w+): (.*?)(?: \[/[^\]]*\])?$')
errs=set()
for l in open(sys.argv[1],errors='replace'):
    x=rx.match(l.strip())
    if x: errs.add(x.groups())
# A class-level error (a member the class doesn't implement) is reported at its first partial declaration;
# when that is a piece the core slice wrote for another slice's class (*.Core.cs), it counts in the slice
# that holds the class's own pieces.
owner={}
for f,sl in m.items():
    b=os.path.basename(f).split('.')[0]
    if sl!='Core' and b not in owner: owner[b]=sl
def slice_of(e):
    rel=os.path.relpath(e[0],root)
    sl=m.get(rel, 'other:'+rel.split('/')[0])
    if sl=='Core' and rel.endswith('.Core.cs') and e[3] in ('CS0534','CS0535','CS0738'):
        c=re.match(r"'([A-Za-z_0-9]+)'",e[4])
        if c and c.group(1) in owner: return owner[c.group(1)]
    # the same for a piece a slice writes for another slice's class (<Class>.<Slice>.cs, GObjects.<Slice>.cs)
    if rel.endswith('.'+sl+'.cs') and e[3] in ('CS0534','CS0535','CS0738'):
        c=re.match(r"'([A-Za-z_0-9]+)'",e[4])
        if c and owner.get(c.group(1),sl)!=sl: return owner[c.group(1)]
    return sl
per=collections.Counter(); other=collections.Counter()
for e in errs:
    per[slice_of(e)]+=1
for k,v in sorted(per.items()): print(f'{k}\t{v}')
print('total',len(errs))
if len(sys.argv)>2:
    sl=sys.argv[2]
    sel=[e for e in errs if slice_of(e)==sl or (sl=='other' and os.path.relpath(e[0],root) not in m)]
    codes=collections.Counter(e[3] for e in sel)
    print(codes.most_common())
    mode=sys.argv[3] if len(sys.argv)>3 else 'msg'
    if mode=='msg':
        msgs=collections.Counter(re.sub(r"'[^']*'", lambda mm: mm.group(0), e[4]) for e in sel)
        for k,v in msgs.most_common(int(sys.argv[4]) if len(sys.argv)>4 else 80): print(v,k)
    else:
        for e in sorted(sel): print(f'{os.path.relpath(e[0],root)}:{e[1]}: {e[3]} {e[4]}')
