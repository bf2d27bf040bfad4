#!/usr/bin/env python3
# plan.py SLICE [TYPEFILTER]: greedy piece plan for the multi-file types whose files lie in SLICE
import collections,json,sys,re,os,glob,pickle
R=os.path.abspath(os.path.join(os.path.dirname(__file__),'../../..'))+'/'
S=R+'009_Graphics/src/'
def props_map():
    m={};out=set()
    for f in glob.glob(R+'build/Graphics/parts/009_Graphics.*.props'):
        sl=f.split('009_Graphics.')[1][:-6]
        for l in open(f):
            x=re.search(r'Include="\$\(RepoRoot\)([^"]+)"',l)
            if not x: continue
            if l.strip().startswith('<!--'): out.add(R+x.group(1))
            else: m[R+x.group(1)]=sl
    return m,out
fs,out=props_map()
rows=[l.rstrip('\n').split('\t') for l in open('/tmp/graphics-tools/members.tsv')]
types=collections.defaultdict(lambda: collections.defaultdict(list))
for f,t,k,a,b,c,acc in rows:
    if f in out or f not in fs: continue
    if t.startswith('ns:') and k.startswith('type '): continue
    types[t][f].append(dict(key=k,a=int(a),b=int(b),c=int(c),acc=acc))
# identifier index over 009 and every other part (callers)
idx_file='/tmp/graphics-tools/ident.pkl'
if os.path.exists(idx_file): ident=pickle.load(open(idx_file,'rb'))
else:
    ident=collections.defaultdict(set)
    for dp,dn,fn in os.walk(R):
        if '/.git' in dp or '/obj' in dp or '/bin' in dp: continue
        for x in fn:
            if x.endswith(('.cs','.xaml')):
                p=os.path.join(dp,x)
                for w in set(re.findall(r'\w+',open(p,errors='replace').read())): ident[w].add(p)
    pickle.dump(ident,open(idx_file,'wb'))
def name(key):
    k=key.split('(')[0].split('`')[0]
    k=k.split('.')[-1] if not k.startswith('.') else k
    return k.replace('type ','').replace('delegate ','').replace('enum ','')
def used_outside(key,f,peers):
    if key=='.ctor()': return False
    if key.startswith('.ctor') or key.startswith('.cctor') or key.startswith('~'): return False
    n=[x for x in name(key).split(',') if x not in ('OnDeserialized','OnDeserializing','OnSerialized','OnSerializing')]
    return any(len((ident.get(x,set())-{f}) & peers)>0 for x in n)
want=sys.argv[1]; filt=sys.argv[2] if len(sys.argv)>2 else None
plan={'out':{}, 'wrap':collections.defaultdict(list)}
keptfiles=set(); outinfo=collections.defaultdict(list)
def chain(f): return os.path.basename(f).count('.2.')+ (0 if re.search(r'^[A-Za-z]+(\.\d+)*\.(xaml\.)?cs$',os.path.basename(f)) else 1)
for t,files in sorted(types.items()):
    if len(files)<2: continue
    if not any(fs.get(f)==want for f in files): continue
    if filt and not re.search(filt,t): continue
    keys={f:[m['key'] for m in ms] for f,ms in files.items()}
    cnt=collections.Counter(k for f in keys for k in set(keys[f]))
    if not any(c>1 for c in cnt.values()): continue
    order=sorted(files, key=lambda f:(-len(keys[f]), chain(f), f))
    covered={}
    print(f'## {t}')
    for f in order:
        ms=files[f]
        new=[m for m in ms if m['key'] not in covered]
        matter=[m for m in new if (m['acc']!='priv' and m['key']!='.ctor()') or used_outside(m['key'],f,set(files)-set(plan['out']))]
        rel=os.path.relpath(f,S)
        if not matter:
            src=sorted(set(covered[m['key']] for m in ms if m['key'] in covered))
            plan['out'][f]=src
            outinfo[f].append((t,ms,dict(covered)))
            print(f'   OUT  {rel}: repeat of {", ".join(os.path.relpath(s,S) for s in src)}' + (f' (own private: {" ".join(m["key"] for m in new)})' if new else ''))
            continue
        keptfiles.add(f)
        rep=[m for m in ms if m['key'] in covered]
        for m in rep: plan['wrap'][f].append((m['a'],m['b'],os.path.basename(covered[m['key']]),m['key']))
        print(f'   KEEP {rel}: {len(ms)} members, {len(new)} new, {len(rep)} taken out' + (': '+' '.join(m['key'] for m in rep) if 0<len(rep)<=8 else ''))
        for m in ms:
            covered.setdefault(m['key'],f)
# a file kept in one group is kept: in the groups where it was left out its repeated members are wrapped
kept=set(plan['wrap'])|keptfiles
for f in list(plan['out']):
    if f in kept:
        for (t,ms,cov) in outinfo[f]:
            for m in ms:
                if m['key'] in cov: plan['wrap'][f].append((m['a'],m['b'],os.path.basename(cov[m['key']]),m['key']))
        del plan['out'][f]
        print('   RECONCILED (kept elsewhere):',os.path.relpath(f,S))
json.dump(plan,open(f'/tmp/graphics-tools/plan_{want}.json','w'),indent=1)
