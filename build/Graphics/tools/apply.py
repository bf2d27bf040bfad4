#!/usr/bin/env python3
# apply.py plan.json : leaves the OUT files out (props comments) and wraps the taken-out members in #if false
import json,sys,os,re,glob,collections
R=os.path.abspath(os.path.join(os.path.dirname(__file__),'../../..'))+'/'
S=R+'009_Graphics/src/'
plan=json.load(open(sys.argv[1]))
# 1. OUT files
props=glob.glob(R+'build/Graphics/parts/009_Graphics.*.props')
for f,src in plan['out'].items():
    rel=os.path.relpath(f,R)
    why='repeat of '+', '.join(os.path.basename(s) for s in src) if src else 'repeat'
    for p in props:
        t=open(p).read()
        line=f'    <Compile Include="$(RepoRoot){rel}" />'
        if line in t:
            t=t.replace(line,f'    <!-- <Compile Include="$(RepoRoot){rel}" /> {why} -->')
            open(p,'w').write(t)
# 2. wraps
for f,ws in plan['wrap'].items():
    lines=open(f,encoding='utf-8-sig').read().split('\n')
    raw=open(f,'rb').read()
    bom=raw.startswith(b'\xef\xbb\xbf')
    crlf=b'\r\n' in raw
    lines=[l.rstrip('\r') for l in lines]
    ws=sorted(ws)
    # merge adjacent ranges (only blank lines between)
    blocks=[]
    for a,b,kept,key in ws:
        if blocks and all(not lines[i-1].strip() for i in range(blocks[-1][1]+1,a)):
            blocks[-1][1]=b; blocks[-1][2].add(kept)
        else: blocks.append([a,b,{kept}])
    bad=False
    for a,b,k in blocks:
        seg=lines[a-1:b]
        d=sum(1 for l in seg if re.match(r'\s*#(if|region)',l))-sum(1 for l in seg if re.match(r'\s*#(endif|endregion)',l))
        if d!=0: print('UNBALANCED',f,a,b); bad=True
    if bad: continue
    for a,b,k in reversed(blocks):
        ind=re.match(r'\s*',lines[a-1]).group(0)
        lines.insert(b,'#endif')
        lines.insert(a-1,f'#if false // repeat of {", ".join(sorted(k))}')
    out='\n'.join(lines)
    if crlf: out=out.replace('\n','\r\n')
    open(f,'wb').write((b'\xef\xbb\xbf' if bom else b'')+out.encode('utf-8'))
print('ok')
