/*
 * at2meshdll.c - a stand-in for the maker's native mesh kernel (at2meshdll.dll), which cannot be
 * had. Written from the C# declarations in prirotra/src/Mesh/Sharp (and their callers in
 * prirotra.HelixSharpDx, prirotra.Wpf and the Ralvirix projects); only the entry points those callers reach are written.
 *
 * ABI (as the C# declares it, all cdecl): Result {int32 code; char message[60]} returned by value;
 * UAd/UAi {T* data; int32 itemCount; int32 itemDimension} and UBuf {uint8* data; int64 length}
 * passed by value as inputs and through pointers as outputs; a by-value C# bool is 4 bytes, a
 * bool* out is 1 byte. Code 0 = OK, 2 = argument error (C#: At2MeshArgumentException), 1 = other.
 *
 * Memory: ReadTriangleMeshVertexPosition/TriangleIndices hand out the mesh's own arrays and
 * ReadTriangleMeshVertexNormals a normals array the mesh owns; they live as long as the mesh (and
 * until it changes), so callers that never free these "Unsafe" read-outs neither leak nor double
 * free. Every other output array is fresh and registered; DeleteOutputArrayInt/Float/DeleteBuffer
 * free only registered pointers and do nothing (OK) for any other pointer. Empty outputs still
 * carry a non-null pointer (the C# ToManaged requires one).
 *
 * Real work: Create/Update/Copy/Delete mesh, read positions, indices and area-weighted vertex
 * normals, TransformMesh (4x4 row-vector matrix: x' = x*m0 + y*m4 + z*m8 + m12, affine, winding
 * kept), bounding box (min xyz, max xyz), Combine (concatenation), sub-mesh from faces, binary STL
 * to memory (applyStlTransformation maps (x,y,z) -> (x,-z,y), the inverse of the import fix
 * (x,y,z) -> (x,z,-y) in Ralvirix.Models' PolyhedronExchange), StoreTriangleMeshToMemory (own simple dump:
 * int32 nv, int32 nt, nv*3 doubles, nt*3 int32), exact and epsilon duplicate-vertex merges,
 * degenerate (repeated index or coincident corners) and duplicate triangle removal, vertex
 * deletion (incident triangles go, vertices are renumbered), artifact deletion (connected
 * components with fewer vertices than the limit go; limit <= 0 keeps only the largest), selections
 * (face->vertex, vertex->face (any corner), vertex dilate, vertices inside a closed border: the
 * border-bounded region that touches no mesh boundary, else the smallest one, border excluded),
 * holes (boundary loops, vertex ids in loop order), manifold checks (edge incidence and
 * orientation), Phong break (vertex split wherever adjacent face normals have dot < limit),
 * cylinder (unit height along +Y from y=0 to 1, radius r, optional caps), memory queries, graph
 * over the mesh vertices and edges (edge length weights; the subdivision argument is ignored) with
 * Dijkstra paths through the nodes nearest to the keypoints.
 *
 * Plain stand-ins (they return a valid mesh made from their input so callers go on):
 * TriangleMeshComputeBoolean returns A transformed by its matrix, plus B transformed when the
 * selection keeps B's outside (union: concatenation; A-B, punch and intersection: A alone);
 * CreateStump returns a copy of the lid and leaves the lid as it is; CreateGingivaStamp returns a
 * copy of its input; ExtrudeModellanalog, TriangleMeshReduce and
 * TriangleMeshRemoveNonManifoldWithoutBorder change nothing; TriangleMeshGetSelfIntersections
 * returns an empty list; TriangleMeshCutAlongPathWithGraph does not cut the mesh: it returns the
 * graph path closed into a loop (graph nodes are mesh vertices, gaps joined by Dijkstra).
 *
 * Build: gcc -std=c99 -shared -fPIC -O2 -o at2meshdll.dll at2meshdll.c -lm
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <math.h>

#ifdef _WIN32
#define API __declspec(dllexport)
#else
#define API __attribute__((visibility("default")))
#endif

typedef struct { int32_t code; char message[60]; } Result;
typedef struct { int32_t *data; int32_t itemCount; int32_t itemDimension; } UAi;
typedef struct { double *data; int32_t itemCount; int32_t itemDimension; } UAd;
typedef struct { uint8_t *data; int64_t length; } UBuf;

#define PI 3.14159265358979323846
#define MESH_MAGIC 0x4853454du
#define GRAPH_MAGIC 0x48505247u
typedef struct { uint32_t magic; int32_t nv, nt; double *pos; int32_t *tri; double *nrm; } Mesh;
typedef struct { uint32_t magic; int32_t n; double *pos, *nrm; int32_t *off, *adj; } Graph;

static Result ok(void) { Result r; memset(&r, 0, sizeof r); return r; }
static Result err(int code, const char *msg) {
  Result r; memset(&r, 0, sizeof r); r.code = code;
  strncpy(r.message, msg, sizeof r.message - 1);
  return r;
}
#define ARG(cond, msg) do { if (!(cond)) return err(2, msg); } while (0)
#define NOMEM(p) do { if (!(p)) return err(1, "out of memory"); } while (0)
#define GET_MESH(m, p) Mesh *m = as_mesh(p); if (!m) return err(2, "invalid mesh handle")

static Mesh *as_mesh(void *p) { Mesh *m = p; return m && m->magic == MESH_MAGIC ? m : NULL; }
static Graph *as_graph(void *p) { Graph *g = p; return g && g->magic == GRAPH_MAGIC ? g : NULL; }
static void *alloc(size_t n, size_t size) { return calloc(n ? n : 1, size); }

/* ---- registry of fresh outputs ---- */
static volatile char reg_lock;
static void **reg; static size_t reg_n, reg_cap;
static void lock(void) { while (__atomic_test_and_set(&reg_lock, __ATOMIC_ACQUIRE)) ; }
static void unlock(void) { __atomic_clear(&reg_lock, __ATOMIC_RELEASE); }

static void *fresh(size_t n, size_t size) {
  void *p = alloc(n, size);
  if (!p) return NULL;
  lock();
  if (reg_n == reg_cap) {
    size_t cap = reg_cap ? reg_cap * 2 : 64;
    void **r = realloc(reg, cap * sizeof *r);
    if (!r) { unlock(); free(p); return NULL; }
    reg = r; reg_cap = cap;
  }
  reg[reg_n++] = p;
  unlock();
  return p;
}

static void release(void *p) {
  if (!p) return;
  lock();
  for (size_t i = 0; i < reg_n; i++)
    if (reg[i] == p) { reg[i] = reg[--reg_n]; unlock(); free(p); return; }
  unlock();
}

static Result out_ints(UAi *out, const int32_t *src, int count) {
  ARG(out, "null output");
  int32_t *d = fresh(count, sizeof *d);
  NOMEM(d);
  if (count) memcpy(d, src, (size_t)count * sizeof *d);
  out->data = d; out->itemCount = count; out->itemDimension = 1;
  return ok();
}

static Result out_doubles(UAd *out, const double *src, int count, int dim) {
  ARG(out, "null output");
  double *d = fresh((size_t)count * dim, sizeof *d);
  NOMEM(d);
  if (count) memcpy(d, src, (size_t)count * dim * sizeof *d);
  out->data = d; out->itemCount = count; out->itemDimension = dim;
  return ok();
}

API Result DeleteOutputArrayInt(UAi a) { release(a.data); return ok(); }
API Result DeleteOutputArrayFloat(UAd a) { release(a.data); return ok(); }
API Result DeleteBuffer(UBuf b) { release(b.data); return ok(); }

/* ---- growable int vector ---- */
typedef struct { int32_t *d; int n, cap; } IVec;
static int iv_push(IVec *v, int x) {
  if (v->n == v->cap) {
    int cap = v->cap ? v->cap * 2 : 64;
    int32_t *d = realloc(v->d, (size_t)cap * sizeof *d);
    if (!d) return 0;
    v->d = d; v->cap = cap;
  }
  v->d[v->n++] = x;
  return 1;
}

/* ---- mesh basics ---- */
static void mesh_set(Mesh *m, int nv, double *pos, int nt, int32_t *tri) {
  if (m->pos != pos) free(m->pos);
  if (m->tri != tri) free(m->tri);
  free(m->nrm);
  m->nv = nv; m->pos = pos; m->nt = nt; m->tri = tri; m->nrm = NULL;
}

static Mesh *mesh_new(int nv, const double *pos, int nt, const int32_t *tri) {
  Mesh *m = calloc(1, sizeof *m);
  double *p = alloc((size_t)nv * 3, sizeof *p);
  int32_t *t = alloc((size_t)nt * 3, sizeof *t);
  if (!m || !p || !t) { free(m); free(p); free(t); return NULL; }
  if (nv && pos) memcpy(p, pos, (size_t)nv * 3 * sizeof *p);
  if (nt && tri) memcpy(t, tri, (size_t)nt * 3 * sizeof *t);
  m->magic = MESH_MAGIC; m->nv = nv; m->pos = p; m->nt = nt; m->tri = t;
  return m;
}

static void mesh_free(Mesh *m) {
  m->magic = 0;
  free(m->pos); free(m->tri); free(m->nrm); free(m);
}

static Result check_arrays(UAd verts, UAi tris) {
  ARG(verts.itemCount >= 0 && tris.itemCount >= 0, "negative item count");
  ARG(verts.itemCount == 0 || verts.itemDimension == 3, "positions need itemDimension 3");
  ARG(tris.itemCount == 0 || tris.itemDimension == 3 || tris.itemDimension == 1,
      "indices need itemDimension 3");
  ARG(((int64_t)tris.itemCount * tris.itemDimension) % 3 == 0, "index count not a multiple of 3");
  ARG(verts.itemCount == 0 || verts.data, "null position data");
  ARG(tris.itemCount == 0 || tris.data, "null index data");
  int64_t n = (int64_t)tris.itemCount * tris.itemDimension;
  for (int64_t i = 0; i < n; i++)
    ARG(tris.data[i] >= 0 && tris.data[i] < verts.itemCount, "triangle index out of range");
  return ok();
}

API Result CreateTriangleMesh(UAd verts, UAi tris, void **out) {
  ARG(out, "null output");
  Result r = check_arrays(verts, tris);
  if (r.code) return r;
  Mesh *m = mesh_new(verts.itemCount, verts.data,
                     (int)((int64_t)tris.itemCount * tris.itemDimension / 3), tris.data);
  NOMEM(m);
  *out = m;
  return ok();
}

API Result UpdateTriangleMesh(void *mesh, UAd verts, UAi tris) {
  GET_MESH(m, mesh);
  Result r = check_arrays(verts, tris);
  if (r.code) return r;
  Mesh *n = mesh_new(verts.itemCount, verts.data,
                     (int)((int64_t)tris.itemCount * tris.itemDimension / 3), tris.data);
  NOMEM(n);
  mesh_set(m, n->nv, n->pos, n->nt, n->tri);
  free(n);
  return ok();
}

API Result DeleteTriangleMesh(void *mesh) {
  if (!mesh) return ok();
  GET_MESH(m, mesh);
  mesh_free(m);
  return ok();
}

API Result GetTriangleMeshRequiredMemory(void *mesh, int64_t *out) {
  GET_MESH(m, mesh);
  ARG(out, "null output");
  *out = (int64_t)sizeof *m + (int64_t)m->nv * 24 * (m->nrm ? 2 : 1) + (int64_t)m->nt * 12;
  return ok();
}

API Result CopyTriangleMesh(void *mesh, void **out) {
  GET_MESH(m, mesh);
  ARG(out, "null output");
  *out = mesh_new(m->nv, m->pos, m->nt, m->tri);
  NOMEM(*out);
  return ok();
}

static Mesh *mesh_concat(const Mesh *a, const Mesh *b) {
  Mesh *m = mesh_new(a->nv + b->nv, NULL, a->nt + b->nt, NULL);
  if (!m) return NULL;
  memcpy(m->pos, a->pos, (size_t)a->nv * 3 * sizeof(double));
  memcpy(m->pos + (size_t)a->nv * 3, b->pos, (size_t)b->nv * 3 * sizeof(double));
  memcpy(m->tri, a->tri, (size_t)a->nt * 3 * sizeof(int32_t));
  for (int i = 0; i < b->nt * 3; i++) m->tri[a->nt * 3 + i] = b->tri[i] + a->nv;
  return m;
}

API Result CombineTriangleMeshes(void *mesh1, void *mesh2, void **out) {
  GET_MESH(a, mesh1);
  GET_MESH(b, mesh2);
  ARG(out, "null output");
  *out = mesh_concat(a, b);
  NOMEM(*out);
  return ok();
}

/* ---- read-outs ---- */
static void face_normal(const Mesh *m, int t, double n[3]) {
  const double *a = m->pos + 3 * m->tri[3 * t], *b = m->pos + 3 * m->tri[3 * t + 1],
               *c = m->pos + 3 * m->tri[3 * t + 2];
  double u[3] = {b[0] - a[0], b[1] - a[1], b[2] - a[2]}, v[3] = {c[0] - a[0], c[1] - a[1], c[2] - a[2]};
  n[0] = u[1] * v[2] - u[2] * v[1];
  n[1] = u[2] * v[0] - u[0] * v[2];
  n[2] = u[0] * v[1] - u[1] * v[0];
}

static void normalize(double *n) {
  double l = sqrt(n[0] * n[0] + n[1] * n[1] + n[2] * n[2]);
  if (l > 0) { n[0] /= l; n[1] /= l; n[2] /= l; }
}

/* area-weighted vertex normals into m->nrm (owned by the mesh, kept while nv stays the same) */
static int compute_normals(Mesh *m) {
  if (!m->nrm) m->nrm = alloc((size_t)m->nv * 3, sizeof(double));
  if (!m->nrm) return 0;
  memset(m->nrm, 0, (size_t)m->nv * 3 * sizeof(double));
  for (int t = 0; t < m->nt; t++) {
    double n[3];
    face_normal(m, t, n);
    for (int k = 0; k < 3; k++)
      for (int j = 0; j < 3; j++) m->nrm[3 * m->tri[3 * t + k] + j] += n[j];
  }
  for (int i = 0; i < m->nv; i++) normalize(m->nrm + 3 * i);
  return 1;
}

API Result ReadTriangleMeshVertexPosition(void *mesh, UAd *out) {
  GET_MESH(m, mesh);
  ARG(out, "null output");
  out->data = m->pos; out->itemCount = m->nv; out->itemDimension = 3;
  return ok();
}

API Result ReadTriangleMeshVertexNormals(void *mesh, UAd *out) {
  GET_MESH(m, mesh);
  ARG(out, "null output");
  if (!compute_normals(m)) return err(1, "out of memory");
  out->data = m->nrm; out->itemCount = m->nv; out->itemDimension = 3;
  return ok();
}

API Result ReadTriangleMeshTriangleIndices(void *mesh, UAi *out) {
  GET_MESH(m, mesh);
  ARG(out, "null output");
  out->data = m->tri; out->itemCount = m->nt; out->itemDimension = 3;
  return ok();
}

API Result ReadTriangleMeshBoundingBox(void *mesh, UAd *out) {
  GET_MESH(m, mesh);
  double box[6] = {0, 0, 0, 0, 0, 0};
  for (int i = 0; i < m->nv; i++)
    for (int j = 0; j < 3; j++) {
      double v = m->pos[3 * i + j];
      if (i == 0 || v < box[j]) box[j] = v;
      if (i == 0 || v > box[3 + j]) box[3 + j] = v;
    }
  return out_doubles(out, box, 6, 1);
}

/* ---- transform ---- */
static Result check_matrix(UAd mat) {
  ARG(mat.data && (int64_t)mat.itemCount * mat.itemDimension == 16, "matrix needs 16 values");
  return ok();
}

static void transform(Mesh *m, const double *t) {
  for (int i = 0; i < m->nv; i++) {
    double *p = m->pos + 3 * i, x = p[0], y = p[1], z = p[2];
    p[0] = x * t[0] + y * t[4] + z * t[8] + t[12];
    p[1] = x * t[1] + y * t[5] + z * t[9] + t[13];
    p[2] = x * t[2] + y * t[6] + z * t[10] + t[14];
  }
}

API Result TransformMesh(void *mesh, UAd mat) {
  GET_MESH(m, mesh);
  Result r = check_matrix(mat);
  if (r.code) return r;
  transform(m, mat.data);
  return ok();
}

/* ---- storing ---- */
static void put_f32(uint8_t **p, double v) { float f = (float)v; memcpy(*p, &f, 4); *p += 4; }

API Result StoreTriangleMeshToStlInMemory(void *mesh, int32_t applyStlTransformation, UBuf *out) {
  GET_MESH(m, mesh);
  ARG(out, "null output");
  uint8_t *buf = fresh(84 + (size_t)50 * m->nt, 1), *p = buf;
  NOMEM(buf);
  static const char header[] = "binary STL from the at2meshdll stand-in";
  memcpy(p, header, sizeof header - 1);
  uint32_t n = (uint32_t)m->nt;
  memcpy(p + 80, &n, 4);
  p += 84;
  for (int t = 0; t < m->nt; t++) {
    double v[3][3], nrm[3];
    for (int k = 0; k < 3; k++) {
      const double *s = m->pos + 3 * m->tri[3 * t + k];
      v[k][0] = s[0];
      v[k][1] = applyStlTransformation ? -s[2] : s[1];
      v[k][2] = applyStlTransformation ? s[1] : s[2];
    }
    double u[3] = {v[1][0] - v[0][0], v[1][1] - v[0][1], v[1][2] - v[0][2]};
    double w[3] = {v[2][0] - v[0][0], v[2][1] - v[0][1], v[2][2] - v[0][2]};
    nrm[0] = u[1] * w[2] - u[2] * w[1];
    nrm[1] = u[2] * w[0] - u[0] * w[2];
    nrm[2] = u[0] * w[1] - u[1] * w[0];
    normalize(nrm);
    for (int j = 0; j < 3; j++) put_f32(&p, nrm[j]);
    for (int k = 0; k < 3; k++)
      for (int j = 0; j < 3; j++) put_f32(&p, v[k][j]);
    p += 2; /* attribute byte count, 0 */
  }
  out->data = buf; out->length = 84 + (int64_t)50 * m->nt;
  return ok();
}

API Result StoreTriangleMeshToMemory(void *mesh, UBuf *out) {
  GET_MESH(m, mesh);
  ARG(out, "null output");
  size_t len = 8 + (size_t)m->nv * 24 + (size_t)m->nt * 12;
  uint8_t *buf = fresh(len, 1);
  NOMEM(buf);
  memcpy(buf, &m->nv, 4);
  memcpy(buf + 4, &m->nt, 4);
  memcpy(buf + 8, m->pos, (size_t)m->nv * 24);
  memcpy(buf + 8 + (size_t)m->nv * 24, m->tri, (size_t)m->nt * 12);
  out->data = buf; out->length = (int64_t)len;
  return ok();
}

/* ---- compaction: keep the flagged vertices and triangles, renumber ---- */
static Result mesh_keep(Mesh *m, const char *keepV, const char *keepT) {
  int32_t *map = alloc(m->nv, sizeof *map);
  double *pos = alloc((size_t)m->nv * 3, sizeof *pos);
  int32_t *tri = alloc((size_t)m->nt * 3, sizeof *tri);
  if (!map || !pos || !tri) { free(map); free(pos); free(tri); return err(1, "out of memory"); }
  int nv = 0, nt = 0;
  for (int i = 0; i < m->nv; i++) {
    map[i] = keepV && !keepV[i] ? -1 : nv;
    if (map[i] >= 0) { memcpy(pos + 3 * nv, m->pos + 3 * i, 3 * sizeof *pos); nv++; }
  }
  for (int t = 0; t < m->nt; t++) {
    const int32_t *c = m->tri + 3 * t;
    if ((keepT && !keepT[t]) || map[c[0]] < 0 || map[c[1]] < 0 || map[c[2]] < 0) continue;
    for (int k = 0; k < 3; k++) tri[3 * nt + k] = map[c[k]];
    nt++;
  }
  free(map);
  mesh_set(m, nv, pos, nt, tri);
  return ok();
}

/* ---- merges: map[i] = representative vertex (rep <= i), then compact ---- */
static Result mesh_merge(Mesh *m, int32_t *rep) {
  char *keep = alloc(m->nv, 1);
  if (!keep) return err(1, "out of memory");
  for (int i = 0; i < m->nv; i++) keep[i] = rep[i] == i;
  for (int i = 0; i < m->nt * 3; i++) m->tri[i] = rep[m->tri[i]];
  Result r = mesh_keep(m, keep, NULL);
  free(keep);
  return r;
}

typedef struct { double x, y, z; int32_t i; } PosKey;
static int cmp_pos(const void *a, const void *b) {
  const PosKey *p = a, *q = b;
  if (p->x != q->x) return p->x < q->x ? -1 : 1;
  if (p->y != q->y) return p->y < q->y ? -1 : 1;
  if (p->z != q->z) return p->z < q->z ? -1 : 1;
  return p->i - q->i;
}

API Result DeleteTriangleMeshExactDuplicateVertices(void *mesh) {
  GET_MESH(m, mesh);
  PosKey *k = alloc(m->nv, sizeof *k);
  int32_t *rep = alloc(m->nv, sizeof *rep);
  if (!k || !rep) { free(k); free(rep); return err(1, "out of memory"); }
  for (int i = 0; i < m->nv; i++) {
    k[i].x = m->pos[3 * i]; k[i].y = m->pos[3 * i + 1]; k[i].z = m->pos[3 * i + 2]; k[i].i = i;
  }
  qsort(k, m->nv, sizeof *k, cmp_pos);
  for (int s = 0, e; s < m->nv; s = e) {
    for (e = s; e < m->nv && k[e].x == k[s].x && k[e].y == k[s].y && k[e].z == k[s].z; e++)
      rep[k[e].i] = k[s].i;
  }
  free(k);
  Result r = mesh_merge(m, rep);
  free(rep);
  return r;
}

static int uf_find(int32_t *p, int x) {
  while (p[x] != x) { p[x] = p[p[x]]; x = p[x]; }
  return x;
}
static void uf_union(int32_t *p, int a, int b) {
  a = uf_find(p, a); b = uf_find(p, b);
  if (a < b) p[b] = a; else if (b < a) p[a] = b;
}

typedef struct { int64_t c[3]; int32_t i; } CellKey;
static int cmp_cell(const void *a, const void *b) {
  const CellKey *p = a, *q = b;
  for (int j = 0; j < 3; j++)
    if (p->c[j] != q->c[j]) return p->c[j] < q->c[j] ? -1 : 1;
  return p->i - q->i;
}

API Result DeleteTriangleMeshEpsilonDuplicateVertices(void *mesh, double eps) {
  GET_MESH(m, mesh);
  ARG(eps >= 0, "epsilon must not be negative");
  if (eps == 0) return DeleteTriangleMeshExactDuplicateVertices(mesh);
  CellKey *k = alloc(m->nv, sizeof *k);
  int32_t *rep = alloc(m->nv, sizeof *rep);
  if (!k || !rep) { free(k); free(rep); return err(1, "out of memory"); }
  for (int i = 0; i < m->nv; i++) {
    for (int j = 0; j < 3; j++) k[i].c[j] = (int64_t)floor(m->pos[3 * i + j] / eps);
    k[i].i = i; rep[i] = i;
  }
  qsort(k, m->nv, sizeof *k, cmp_cell);
  for (int s = 0; s < m->nv; s++) {
    const double *p = m->pos + 3 * k[s].i;
    for (int d = 0; d < 27; d++) { /* neighbour cells, found by binary search */
      CellKey q = {{k[s].c[0] + d % 3 - 1, k[s].c[1] + d / 3 % 3 - 1, k[s].c[2] + d / 9 - 1}, -1};
      int lo = 0, hi = m->nv;
      while (lo < hi) { int mid = (lo + hi) / 2; if (cmp_cell(k + mid, &q) < 0) lo = mid + 1; else hi = mid; }
      for (; lo < m->nv && !memcmp(k[lo].c, q.c, sizeof q.c); lo++) {
        const double *o = m->pos + 3 * k[lo].i;
        double dx = p[0] - o[0], dy = p[1] - o[1], dz = p[2] - o[2];
        if (dx * dx + dy * dy + dz * dz <= eps * eps) uf_union(rep, k[s].i, k[lo].i);
      }
    }
  }
  free(k);
  for (int i = 0; i < m->nv; i++) rep[i] = uf_find(rep, i);
  Result r = mesh_merge(m, rep);
  free(rep);
  return r;
}

static int same_pos(const Mesh *m, int a, int b) {
  return !memcmp(m->pos + 3 * a, m->pos + 3 * b, 3 * sizeof(double));
}

API Result DeleteTriangleMeshDegenerateTriangles(void *mesh) {
  GET_MESH(m, mesh);
  char *keep = alloc(m->nt, 1);
  NOMEM(keep);
  for (int t = 0; t < m->nt; t++) {
    int a = m->tri[3 * t], b = m->tri[3 * t + 1], c = m->tri[3 * t + 2];
    keep[t] = a != b && b != c && a != c && !same_pos(m, a, b) && !same_pos(m, b, c) && !same_pos(m, a, c);
  }
  Result r = mesh_keep(m, NULL, keep);
  free(keep);
  return r;
}

typedef struct { int32_t v[3]; int32_t t; } TriKey;
static int cmp_tri(const void *a, const void *b) {
  const TriKey *p = a, *q = b;
  for (int j = 0; j < 3; j++)
    if (p->v[j] != q->v[j]) return p->v[j] < q->v[j] ? -1 : 1;
  return p->t - q->t;
}

API Result DeleteTriangleMeshDuplicateTriangles(void *mesh) {
  GET_MESH(m, mesh);
  TriKey *k = alloc(m->nt, sizeof *k);
  char *keep = alloc(m->nt, 1);
  if (!k || !keep) { free(k); free(keep); return err(1, "out of memory"); }
  for (int t = 0; t < m->nt; t++) {
    int32_t *v = k[t].v;
    memcpy(v, m->tri + 3 * t, 3 * sizeof *v);
    for (int i = 0; i < 2; i++) /* sort the three ids */
      for (int j = 0; j < 2 - i; j++)
        if (v[j] > v[j + 1]) { int32_t s = v[j]; v[j] = v[j + 1]; v[j + 1] = s; }
    k[t].t = t;
  }
  qsort(k, m->nt, sizeof *k, cmp_tri);
  for (int t = 0; t < m->nt; t++)
    keep[k[t].t] = t == 0 || memcmp(k[t].v, k[t - 1].v, sizeof k[t].v) != 0;
  free(k);
  Result r = mesh_keep(m, NULL, keep);
  free(keep);
  return r;
}

/* ---- selections and deletions ---- */
static Result check_ids(UAi sel, int n, const char *what) {
  int64_t c = (int64_t)sel.itemCount * sel.itemDimension;
  ARG(c >= 0 && (c == 0 || sel.data), "null selection data");
  for (int64_t i = 0; i < c; i++) ARG(sel.data[i] >= 0 && sel.data[i] < n, what);
  return ok();
}
#define SEL_COUNT(s) ((int)((int64_t)(s).itemCount * (s).itemDimension))

static Result flags_to_out(const char *flag, int n, UAi *out) {
  IVec v = {0};
  for (int i = 0; i < n; i++)
    if (flag[i] && !iv_push(&v, i)) { free(v.d); return err(1, "out of memory"); }
  Result r = out_ints(out, v.d, v.n);
  free(v.d);
  return r;
}

API Result DeleteTriangleMeshVertices(void *mesh, UAi sel) {
  GET_MESH(m, mesh);
  Result r = check_ids(sel, m->nv, "vertex index out of range");
  if (r.code) return r;
  char *keep = alloc(m->nv, 1);
  NOMEM(keep);
  memset(keep, 1, m->nv);
  for (int i = 0; i < SEL_COUNT(sel); i++) keep[sel.data[i]] = 0;
  r = mesh_keep(m, keep, NULL);
  free(keep);
  return r;
}

/* vertex adjacency (CSR over the triangle edges, both directions, duplicates allowed) */
static int adjacency(const Mesh *m, int32_t **off, int32_t **adj) {
  *off = alloc((size_t)m->nv + 1, sizeof **off);
  *adj = alloc((size_t)m->nt * 6, sizeof **adj);
  if (!*off || !*adj) { free(*off); free(*adj); return 0; }
  for (int i = 0; i < m->nt * 3; i++) (*off)[m->tri[i] + 1] += 2;
  for (int i = 0; i < m->nv; i++) (*off)[i + 1] += (*off)[i];
  int32_t *fill = alloc(m->nv, sizeof *fill);
  if (!fill) { free(*off); free(*adj); return 0; }
  for (int t = 0; t < m->nt; t++)
    for (int k = 0; k < 3; k++) {
      int a = m->tri[3 * t + k], b = m->tri[3 * t + (k + 1) % 3];
      (*adj)[(*off)[a] + fill[a]++] = b;
      (*adj)[(*off)[b] + fill[b]++] = a;
    }
  free(fill);
  return 1;
}

API Result DeleteTriangleMeshArtifacts(void *mesh, int32_t minVerts) {
  GET_MESH(m, mesh);
  int32_t *p = alloc(m->nv, sizeof *p), *size = alloc(m->nv, sizeof *size);
  char *keep = alloc(m->nv, 1);
  if (!p || !size || !keep) { free(p); free(size); free(keep); return err(1, "out of memory"); }
  for (int i = 0; i < m->nv; i++) p[i] = i;
  for (int t = 0; t < m->nt; t++) {
    uf_union(p, m->tri[3 * t], m->tri[3 * t + 1]);
    uf_union(p, m->tri[3 * t], m->tri[3 * t + 2]);
  }
  int best = -1;
  for (int i = 0; i < m->nv; i++) size[uf_find(p, i)]++;
  for (int i = 0; i < m->nv; i++)
    if (p[i] == i && (best < 0 || size[i] > size[best])) best = i;
  for (int i = 0; i < m->nv; i++) {
    int root = uf_find(p, i);
    keep[i] = minVerts <= 0 ? root == best : size[root] >= minVerts;
  }
  Result r = mesh_keep(m, keep, NULL);
  free(p); free(size); free(keep);
  return r;
}

API Result CreateTriangleMeshFromFaceSelection(void *mesh, UAi faces, void **out) {
  GET_MESH(m, mesh);
  ARG(out, "null output");
  Result r = check_ids(faces, m->nt, "face index out of range");
  if (r.code) return r;
  int n = SEL_COUNT(faces), nv = 0;
  int32_t *map = alloc(m->nv, sizeof *map);
  Mesh *s = mesh_new(0, NULL, n, NULL);
  if (!map || !s) { free(map); if (s) mesh_free(s); return err(1, "out of memory"); }
  double *pos = alloc((size_t)n * 9, sizeof *pos);
  if (!pos) { free(map); mesh_free(s); return err(1, "out of memory"); }
  for (int i = 0; i < m->nv; i++) map[i] = -1;
  for (int f = 0; f < n; f++)
    for (int k = 0; k < 3; k++) {
      int v = m->tri[3 * faces.data[f] + k];
      if (map[v] < 0) { map[v] = nv; memcpy(pos + 3 * nv, m->pos + 3 * v, 3 * sizeof *pos); nv++; }
      s->tri[3 * f + k] = map[v];
    }
  free(map);
  free(s->pos);
  s->pos = pos; s->nv = nv;
  *out = s;
  return ok();
}

API Result TriangleMeshSelectionFaceToVertex(void *mesh, UAi faces, UAi *out) {
  GET_MESH(m, mesh);
  Result r = check_ids(faces, m->nt, "face index out of range");
  if (r.code) return r;
  char *flag = alloc(m->nv, 1);
  NOMEM(flag);
  for (int f = 0; f < SEL_COUNT(faces); f++)
    for (int k = 0; k < 3; k++) flag[m->tri[3 * faces.data[f] + k]] = 1;
  r = flags_to_out(flag, m->nv, out);
  free(flag);
  return r;
}

API Result TriangleMeshSelectionVertexToFace(void *mesh, UAi verts, UAi *out) {
  GET_MESH(m, mesh);
  Result r = check_ids(verts, m->nv, "vertex index out of range");
  if (r.code) return r;
  char *vf = alloc(m->nv, 1), *tf = alloc(m->nt, 1);
  if (!vf || !tf) { free(vf); free(tf); return err(1, "out of memory"); }
  for (int i = 0; i < SEL_COUNT(verts); i++) vf[verts.data[i]] = 1;
  for (int t = 0; t < m->nt; t++)
    tf[t] = vf[m->tri[3 * t]] || vf[m->tri[3 * t + 1]] || vf[m->tri[3 * t + 2]];
  r = flags_to_out(tf, m->nt, out);
  free(vf); free(tf);
  return r;
}

API Result TriangleMeshSelectionVertexDilate(void *mesh, UAi verts, int32_t iterations, UAi *out) {
  GET_MESH(m, mesh);
  Result r = check_ids(verts, m->nv, "vertex index out of range");
  if (r.code) return r;
  int32_t *off, *adj;
  char *flag = alloc(m->nv, 1), *next = alloc(m->nv, 1);
  if (!flag || !next || !adjacency(m, &off, &adj)) { free(flag); free(next); return err(1, "out of memory"); }
  for (int i = 0; i < SEL_COUNT(verts); i++) flag[verts.data[i]] = 1;
  for (int it = 0; it < iterations; it++) {
    memcpy(next, flag, m->nv);
    for (int v = 0; v < m->nv; v++)
      if (flag[v])
        for (int j = off[v]; j < off[v + 1]; j++) next[adj[j]] = 1;
    memcpy(flag, next, m->nv);
  }
  r = flags_to_out(flag, m->nv, out);
  free(flag); free(next); free(off); free(adj);
  return r;
}

/* ---- edges: the 3*nt directed triangle edges, sorted by undirected key ---- */
typedef struct { int32_t lo, hi, a, b, t; } HEdge;
static int cmp_edge(const void *x, const void *y) {
  const HEdge *p = x, *q = y;
  if (p->lo != q->lo) return p->lo < q->lo ? -1 : 1;
  if (p->hi != q->hi) return p->hi < q->hi ? -1 : 1;
  return p->t - q->t;
}
static HEdge *edges_sorted(const Mesh *m) {
  HEdge *e = alloc((size_t)m->nt * 3, sizeof *e);
  if (!e) return NULL;
  for (int t = 0; t < m->nt; t++)
    for (int k = 0; k < 3; k++) {
      HEdge *h = e + 3 * t + k;
      h->a = m->tri[3 * t + k]; h->b = m->tri[3 * t + (k + 1) % 3]; h->t = t;
      h->lo = h->a < h->b ? h->a : h->b; h->hi = h->a < h->b ? h->b : h->a;
    }
  qsort(e, (size_t)m->nt * 3, sizeof *e, cmp_edge);
  return e;
}
static int group_end(const HEdge *e, int n, int s) {
  int x = s + 1;
  while (x < n && e[x].lo == e[s].lo && e[x].hi == e[s].hi) x++;
  return x;
}

/* boundary half-edges (edges with one face), sorted by start vertex */
static int cmp_start(const void *x, const void *y) {
  const HEdge *p = x, *q = y;
  return p->a != q->a ? (p->a < q->a ? -1 : 1) : (p->b < q->b ? -1 : p->b > q->b);
}
static HEdge *boundary_edges(const Mesh *m, int *count) {
  int n = m->nt * 3, c = 0;
  HEdge *e = edges_sorted(m);
  if (!e) return NULL;
  for (int s = 0, x; s < n; s = x)
    if ((x = group_end(e, n, s)) == s + 1) e[c++] = e[s];
  qsort(e, c, sizeof *e, cmp_start);
  *count = c;
  return e;
}

API Result TriangleMeshDetectHoles(void *mesh, UAi *sizes, UAi *indices) {
  GET_MESH(m, mesh);
  ARG(sizes && indices, "null output");
  int n;
  HEdge *e = boundary_edges(m, &n);
  char *used = alloc(n, 1);
  IVec sz = {0}, ids = {0};
  if (!e || !used) { free(e); free(used); return err(1, "out of memory"); }
  int okay = 1;
  for (int s = 0; s < n && okay; s++) {
    if (used[s]) continue;
    int cur = s, len = 0;
    while (cur >= 0 && !used[cur]) { /* walk: next unused edge starting at cur's end */
      used[cur] = 1;
      okay &= iv_push(&ids, e[cur].a);
      len++;
      int lo = 0, hi = n, v = e[cur].b;
      while (lo < hi) { int mid = (lo + hi) / 2; if (e[mid].a < v) lo = mid + 1; else hi = mid; }
      for (cur = -1; lo < n && e[lo].a == v; lo++)
        if (!used[lo]) { cur = lo; break; }
    }
    okay &= iv_push(&sz, len);
  }
  free(e); free(used);
  Result r = okay ? out_ints(sizes, sz.d, sz.n) : err(1, "out of memory");
  if (!r.code) {
    r = out_ints(indices, ids.d, ids.n);
    if (r.code) release(sizes->data);
  }
  free(sz.d); free(ids.d);
  return r;
}

static Result manifold(void *mesh, uint8_t *out, int allowBorder) {
  GET_MESH(m, mesh);
  ARG(out, "null output");
  int n = m->nt * 3, good = 1;
  HEdge *e = edges_sorted(m);
  NOMEM(e);
  for (int s = 0, x; s < n && good; s = x) {
    x = group_end(e, n, s);
    if (x - s == 2) good = e[s].a == e[s + 1].b; /* opposite directions */
    else good = x - s == 1 && allowBorder;
  }
  free(e);
  if (good && allowBorder) { /* each border vertex starts exactly one border edge */
    HEdge *b = boundary_edges(m, &n);
    NOMEM(b);
    for (int i = 1; i < n; i++) good &= b[i].a != b[i - 1].a;
    free(b);
  }
  *out = (uint8_t)good;
  return ok();
}
API Result TriangleMeshIsManifold(void *mesh, uint8_t *out) { return manifold(mesh, out, 0); }
API Result TriangleMeshIsManifoldWithBorder(void *mesh, uint8_t *out) { return manifold(mesh, out, 1); }

/* region bounded by the border: components of the other vertices that touch the border; the one
   touching no mesh boundary wins (else the smallest); border vertices are not part of it */
API Result TriangleMeshSelectVerticesInsideSelection(void *mesh, UAi border, UAi *out) {
  GET_MESH(m, mesh);
  Result r = check_ids(border, m->nv, "vertex index out of range");
  if (r.code) return r;
  int32_t *off, *adj, *comp = alloc(m->nv, sizeof *comp), *stack = alloc(m->nv, sizeof *stack);
  char *onBorder = alloc(m->nv, 1), *onHole = alloc(m->nv, 1), *flag = alloc(m->nv, 1);
  int nb = 0;
  HEdge *b = boundary_edges(m, &nb);
  if (!comp || !stack || !onBorder || !onHole || !flag || !b || !adjacency(m, &off, &adj)) {
    free(comp); free(stack); free(onBorder); free(onHole); free(flag); free(b);
    return err(1, "out of memory");
  }
  for (int i = 0; i < nb; i++) onHole[b[i].a] = onHole[b[i].b] = 1;
  free(b);
  for (int i = 0; i < SEL_COUNT(border); i++) onBorder[border.data[i]] = 1;
  for (int i = 0; i < m->nv; i++) comp[i] = -1;
  int best = -1, bestSize = 0, bestHole = 1, nc = 0;
  for (int s = 0; s < m->nv; s++) {
    if (onBorder[s] || comp[s] >= 0 || off[s] == off[s + 1]) continue;
    int top = 0, size = 0, touches = 0, hole = 0;
    comp[s] = nc; stack[top++] = s;
    while (top) {
      int v = stack[--top];
      size++; hole |= onHole[v];
      for (int j = off[v]; j < off[v + 1]; j++) {
        int w = adj[j];
        if (onBorder[w]) touches = 1;
        else if (comp[w] < 0) { comp[w] = nc; stack[top++] = w; }
      }
    }
    if (touches && (best < 0 || (bestHole && !hole) || (bestHole == hole && size < bestSize))) {
      best = nc; bestSize = size; bestHole = hole;
    }
    nc++;
  }
  for (int i = 0; i < m->nv; i++) flag[i] = best >= 0 && comp[i] == best;
  r = flags_to_out(flag, m->nv, out);
  free(comp); free(stack); free(onBorder); free(onHole); free(flag); free(off); free(adj);
  return r;
}

/* ---- Phong break: split a vertex wherever adjacent face normals differ (dot < limit) ---- */
API Result ApplyTriangleMeshPhongBreak(void *mesh, double dotLimit) {
  GET_MESH(m, mesh);
  int n = m->nt * 3, nv = m->nv;
  HEdge *e = edges_sorted(m);
  int32_t *p = alloc(n, sizeof *p), *id = alloc(n, sizeof *id);
  double *fn = alloc((size_t)m->nt * 3, sizeof *fn);
  char *used = alloc(m->nv, 1);
  if (!e || !p || !id || !fn || !used) {
    free(e); free(p); free(id); free(fn); free(used);
    return err(1, "out of memory");
  }
  for (int t = 0; t < m->nt; t++) { face_normal(m, t, fn + 3 * t); normalize(fn + 3 * t); }
  for (int c = 0; c < n; c++) { p[c] = c; id[c] = -1; }
  for (int s = 0, x; s < n; s = x) {
    x = group_end(e, n, s);
    if (x - s != 2) continue;
    int t1 = e[s].t, t2 = e[s + 1].t;
    const double *a = fn + 3 * t1, *b = fn + 3 * t2;
    if (a[0] * b[0] + a[1] * b[1] + a[2] * b[2] < dotLimit) continue;
    for (int k1 = 0; k1 < 3; k1++) /* join the corners of t1 and t2 at the shared vertices */
      for (int k2 = 0; k2 < 3; k2++)
        if (m->tri[3 * t1 + k1] == m->tri[3 * t2 + k2] &&
            (m->tri[3 * t1 + k1] == e[s].lo || m->tri[3 * t1 + k1] == e[s].hi))
          uf_union(p, 3 * t1 + k1, 3 * t2 + k2);
  }
  free(e);
  for (int c = 0; c < n; c++) { /* count the vertices needed */
    int r = uf_find(p, c), v = m->tri[c];
    if (id[r] >= 0) continue;
    if (!used[v]) { used[v] = 1; id[r] = v; } else id[r] = nv++;
  }
  double *pos = realloc(m->pos, (size_t)(nv ? nv : 1) * 3 * sizeof *pos);
  if (!pos) { free(p); free(id); free(fn); free(used); return err(1, "out of memory"); }
  m->pos = pos;
  for (int c = 0; c < n; c++) {
    int r = uf_find(p, c), v = m->tri[c];
    if (id[r] != v) { memcpy(pos + 3 * id[r], pos + 3 * v, 3 * sizeof *pos); m->tri[c] = id[r]; }
  }
  m->nv = nv;
  free(m->nrm); m->nrm = NULL;
  free(p); free(id); free(fn); free(used);
  return ok();
}

/* ---- cylinder: unit height along +Y (y = 0..1), outward winding ---- */
API Result CreateTriangleMeshCylinder(int32_t circle, int32_t vertical, double radius,
                                      int32_t closeTop, int32_t closeBottom, void **out) {
  ARG(out, "null output");
  ARG(circle >= 3, "circle subdivision must be at least 3");
  ARG(radius > 0, "radius must be positive");
  if (vertical < 1) vertical = 1;
  int nv = circle * (vertical + 1) + 2, nt = circle * vertical * 2 + circle * 2;
  Mesh *m = mesh_new(nv, NULL, nt, NULL);
  NOMEM(m);
  double *p = m->pos;
  int32_t *t = m->tri;
  for (int j = 0; j <= vertical; j++)
    for (int i = 0; i < circle; i++) {
      double a = 2 * PI * i / circle;
      *p++ = radius * cos(a); *p++ = (double)j / vertical; *p++ = radius * sin(a);
    }
  int bottom = nv - 2, top = nv - 1;
  p[0] = p[1] = p[2] = p[3] = p[5] = 0; p[4] = 1;
  nt = 0;
#define V(i, j) ((j) * circle + (i) % circle)
  for (int j = 0; j < vertical; j++)
    for (int i = 0; i < circle; i++) {
      *t++ = V(i, j); *t++ = V(i, j + 1); *t++ = V(i + 1, j);
      *t++ = V(i + 1, j); *t++ = V(i, j + 1); *t++ = V(i + 1, j + 1);
      nt += 2;
    }
  for (int i = 0; i < circle; i++) {
    if (closeTop) { *t++ = top; *t++ = V(i + 1, vertical); *t++ = V(i, vertical); nt++; }
    if (closeBottom) { *t++ = bottom; *t++ = V(i, 0); *t++ = V(i + 1, 0); nt++; }
  }
#undef V
  m->nt = nt;
  if (!closeTop || !closeBottom) { /* drop unused centre vertices */
    char keep[2] = {closeBottom != 0, closeTop != 0}, *kv = alloc(nv, 1);
    if (!kv) { mesh_free(m); return err(1, "out of memory"); }
    memset(kv, 1, nv);
    kv[bottom] = keep[0]; kv[top] = keep[1];
    Result r = mesh_keep(m, kv, NULL);
    free(kv);
    if (r.code) { mesh_free(m); return r; }
  }
  *out = m;
  return ok();
}

/* ---- graph over mesh vertices and edges; Dijkstra ---- */
API Result CreateTriangleGraph(void *mesh, int32_t subdiv, void **out) {
  GET_MESH(m, mesh);
  ARG(out, "null output");
  (void)subdiv;
  Graph *g = calloc(1, sizeof *g);
  NOMEM(g);
  g->pos = alloc((size_t)m->nv * 3, sizeof(double));
  g->nrm = alloc((size_t)m->nv * 3, sizeof(double));
  if (!g->pos || !g->nrm || !compute_normals(m) || !adjacency(m, &g->off, &g->adj)) {
    free(g->pos); free(g->nrm); free(g);
    return err(1, "out of memory");
  }
  memcpy(g->pos, m->pos, (size_t)m->nv * 3 * sizeof(double));
  memcpy(g->nrm, m->nrm, (size_t)m->nv * 3 * sizeof(double));
  g->n = m->nv; g->magic = GRAPH_MAGIC;
  *out = g;
  return ok();
}

API Result DeleteTriangleGraph(void *graph) {
  if (!graph) return ok();
  Graph *g = as_graph(graph);
  ARG(g, "invalid graph handle");
  g->magic = 0;
  free(g->pos); free(g->nrm); free(g->off); free(g->adj); free(g);
  return ok();
}

API Result GetTriangleGraphRequiredMemory(void *graph, int64_t *out) {
  Graph *g = as_graph(graph);
  ARG(g && out, "invalid graph handle");
  *out = (int64_t)sizeof *g + (int64_t)g->n * 52 + (int64_t)g->off[g->n] * 4;
  return ok();
}

typedef struct { double *dist; int32_t *prev, *heap; double *key; IVec touched; } Search;

static double edge_len(const Graph *g, int a, int b) {
  const double *p = g->pos + 3 * a, *q = g->pos + 3 * b;
  return sqrt((p[0] - q[0]) * (p[0] - q[0]) + (p[1] - q[1]) * (p[1] - q[1]) + (p[2] - q[2]) * (p[2] - q[2]));
}

static void heap_push(Search *s, int *hn, int v, double k) {
  int i = (*hn)++;
  for (; i > 0 && s->key[(i - 1) / 2] > k; i = (i - 1) / 2) {
    s->heap[i] = s->heap[(i - 1) / 2]; s->key[i] = s->key[(i - 1) / 2];
  }
  s->heap[i] = v; s->key[i] = k;
}

static void heap_pop(Search *s, int *hn) {
  int v = s->heap[--*hn], i = 0, c;
  double k = s->key[*hn];
  for (; (c = 2 * i + 1) < *hn; i = c) {
    if (c + 1 < *hn && s->key[c + 1] < s->key[c]) c++;
    if (k <= s->key[c]) break;
    s->heap[i] = s->heap[c]; s->key[i] = s->key[c];
  }
  s->heap[i] = v; s->key[i] = k;
}

/* appends the nodes after from up to to; 0 when to cannot be reached or memory runs out */
static int dijkstra(const Graph *g, Search *s, int from, int to, IVec *path) {
  int hn = 0, found = 0;
  for (int i = 0; i < s->touched.n; i++) { s->dist[s->touched.d[i]] = INFINITY; s->prev[s->touched.d[i]] = -1; }
  s->touched.n = 0;
  s->dist[from] = 0;
  if (!iv_push(&s->touched, from)) return 0;
  heap_push(s, &hn, from, 0);
  while (hn) {
    int v = s->heap[0];
    double d = s->key[0];
    heap_pop(s, &hn);
    if (d > s->dist[v]) continue;
    if (v == to) { found = 1; break; }
    for (int j = g->off[v]; j < g->off[v + 1]; j++) {
      int w = g->adj[j];
      double nd = d + edge_len(g, v, w);
      if (nd >= s->dist[w]) continue;
      if (s->dist[w] == INFINITY && !iv_push(&s->touched, w)) return 0;
      s->dist[w] = nd; s->prev[w] = v;
      heap_push(s, &hn, w, nd);
    }
  }
  if (!found) return 0;
  int start = path->n;
  for (int v = to; v != from; v = s->prev[v])
    if (!iv_push(path, v)) return 0;
  for (int i = start, j = path->n - 1; i < j; i++, j--) { int x = path->d[i]; path->d[i] = path->d[j]; path->d[j] = x; }
  return 1;
}

static int search_init(Search *s, const Graph *g) {
  memset(s, 0, sizeof *s);
  int64_t edges = g->off[g->n];
  s->dist = alloc(g->n, sizeof *s->dist);
  s->prev = alloc(g->n, sizeof *s->prev);
  s->heap = alloc((size_t)edges + 1, sizeof *s->heap);
  s->key = alloc((size_t)edges + 1, sizeof *s->key);
  if (!s->dist || !s->prev || !s->heap || !s->key) return 0;
  for (int i = 0; i < g->n; i++) { s->dist[i] = INFINITY; s->prev[i] = -1; }
  return 1;
}
static void search_free(Search *s) { free(s->dist); free(s->prev); free(s->heap); free(s->key); free(s->touched.d); }

/* joins the ids: consecutive equal ids collapse, others are joined by shortest paths */
static Result join_path(const Graph *g, const int32_t *ids, int n, int close, IVec *path) {
  Search s;
  if (!search_init(&s, g)) { search_free(&s); return err(1, "out of memory"); }
  int okay = 1;
  for (int i = 0; i < n && okay; i++) {
    if (path->n == 0) { okay = iv_push(path, ids[i]); continue; }
    if (path->d[path->n - 1] == ids[i]) continue;
    okay = dijkstra(g, &s, path->d[path->n - 1], ids[i], path);
  }
  if (okay && close && path->n > 1 && path->d[0] != path->d[path->n - 1]) {
    okay = dijkstra(g, &s, path->d[path->n - 1], path->d[0], path);
    path->n--; /* the loop does not repeat its first node */
  }
  if (close && path->n > 1 && path->d[0] == path->d[path->n - 1]) path->n--;
  search_free(&s);
  return okay ? ok() : err(1, "no path between the keypoints");
}

static Result graph_path(const Graph *g, UAd keys, UAi *outPath, UAd *outPos, UAd *outNrm) {
  ARG(keys.data && keys.itemCount > 0 && keys.itemDimension == 3, "keypoints need xyz triples");
  ARG(outPath && outPos, "null output");
  ARG(g->n > 0, "empty graph");
  int32_t *near = alloc(keys.itemCount, sizeof *near);
  NOMEM(near);
  for (int k = 0; k < keys.itemCount; k++) { /* nearest node, brute force */
    const double *q = keys.data + 3 * k;
    double best = INFINITY;
    for (int i = 0; i < g->n; i++) {
      if (g->off[i] == g->off[i + 1]) continue;
      const double *p = g->pos + 3 * i;
      double d = (p[0] - q[0]) * (p[0] - q[0]) + (p[1] - q[1]) * (p[1] - q[1]) + (p[2] - q[2]) * (p[2] - q[2]);
      if (d < best) { best = d; near[k] = i; }
    }
  }
  IVec path = {0};
  Result r = join_path(g, near, keys.itemCount, 0, &path);
  free(near);
  double *buf = r.code ? NULL : alloc((size_t)path.n * 6, sizeof *buf);
  if (!r.code && !buf) r = err(1, "out of memory");
  if (!r.code) {
    for (int i = 0; i < path.n; i++) {
      memcpy(buf + 3 * i, g->pos + 3 * path.d[i], 3 * sizeof *buf);
      memcpy(buf + 3 * (path.n + i), g->nrm + 3 * path.d[i], 3 * sizeof *buf);
    }
    r = out_ints(outPath, path.d, path.n);
    if (!r.code) r = out_doubles(outPos, buf, path.n, 3);
    if (!r.code && outNrm) r = out_doubles(outNrm, buf + 3 * path.n, path.n, 3);
  }
  free(buf); free(path.d);
  return r;
}

API Result TriangleGraphFindPathDijkstra(void *graph, UAd keys, UAi *outPath, UAd *outPos, UAd *outNrm) {
  Graph *g = as_graph(graph);
  ARG(g, "invalid graph handle");
  ARG(outNrm, "null output");
  return graph_path(g, keys, outPath, outPos, outNrm);
}

API Result TriangleMeshFindSurfacePathDijkstra(void *mesh, UAd keys, int32_t subdiv, void **outGraph,
                                               UAi *outPath, UAd *outPos) {
  GET_MESH(m, mesh);
  ARG(outGraph, "null output");
  void *g;
  Result r = CreateTriangleGraph(m, subdiv, &g);
  if (r.code) return r;
  r = graph_path(g, keys, outPath, outPos, NULL);
  if (r.code) DeleteTriangleGraph(g);
  else *outGraph = g;
  return r;
}

API Result TriangleMeshCutAlongPathWithGraph(void *mesh, void *graph, UAi path, UAi *out) {
  GET_MESH(m, mesh);
  Graph *g = as_graph(graph);
  ARG(g, "invalid graph handle");
  ARG(g->n == m->nv, "graph does not match the mesh");
  Result r = check_ids(path, g->n, "graph node index out of range");
  if (r.code) return r;
  IVec loop = {0};
  r = join_path(g, path.data, SEL_COUNT(path), 1, &loop);
  if (!r.code) r = out_ints(out, loop.d, loop.n);
  free(loop.d);
  return r;
}

/* ---- plain stand-ins ---- */
API Result TriangleMeshGetSelfIntersections(void *mesh, UAi *out) {
  GET_MESH(m, mesh);
  (void)m;
  return out_ints(out, NULL, 0);
}

API Result TriangleMeshRemoveNonManifoldWithoutBorder(void *mesh, int32_t dilate, UAi excluded) {
  GET_MESH(m, mesh);
  (void)dilate;
  return check_ids(excluded, m->nv, "vertex index out of range");
}

API Result TriangleMeshReduce(void *mesh, UAd params) {
  GET_MESH(m, mesh);
  (void)m;
  ARG(params.data && (int64_t)params.itemCount * params.itemDimension >= 2, "reduce needs 2 parameters");
  return ok();
}

API Result TriangleMeshComputeBoolean(void *meshA, UAd matA, void *meshB, UAd matB, double tolerance,
                                      uint32_t select, uint32_t invert, void **out) {
  GET_MESH(a, meshA);
  GET_MESH(b, meshB);
  ARG(out, "null output");
  Result r = check_matrix(matA);
  if (r.code || (r = check_matrix(matB)).code) return r;
  (void)tolerance; (void)invert;
  Mesh *ta = mesh_new(a->nv, a->pos, a->nt, a->tri), *tb = NULL, *res = ta;
  NOMEM(ta);
  transform(ta, matA.data);
  if (select & 0x10u) { /* SURFACE_OUT_B kept: B's outside joins the result */
    tb = mesh_new(b->nv, b->pos, b->nt, b->tri);
    if (tb) transform(tb, matB.data);
    res = tb ? mesh_concat(ta, tb) : NULL;
    mesh_free(ta);
    if (tb) mesh_free(tb);
    NOMEM(res);
  }
  *out = res;
  return ok();
}

API Result CreateStump(void *lid, UAd params, void **out) {
  GET_MESH(m, lid);
  ARG(params.itemCount == 0 || params.data, "null parameter data");
  return CopyTriangleMesh(m, out);
}

API Result CreateGingivaStamp(void *mesh, UAd params, void **out) {
  GET_MESH(m, mesh);
  ARG(params.data && (int64_t)params.itemCount * params.itemDimension >= 4, "gingiva stamp needs 4 parameters");
  return CopyTriangleMesh(m, out);
}

API Result ExtrudeModellanalog(void *mesh, double expansion, double scaling) {
  GET_MESH(m, mesh);
  (void)m; (void)expansion; (void)scaling;
  return ok();
}
