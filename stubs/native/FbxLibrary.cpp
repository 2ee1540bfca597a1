// Stand-in for FbxLibrary, the native library on the FBX SDK that CloneExporter (src/CloneExporter.cs)
// calls. It keeps the cloned node tree and each node's keys as CloneExporter hands them over (translations in
// centimetres, Unity Euler angles in degrees: z, then x, then y about the parent's axes; key times in milliseconds),
// writes them as FBX through assimp and as BVH. The head, mesh, normal, UV, skinning, bind-pose and blend-shape calls
// are accepted and go no further: the FBX SDK's mesh export is not rebuilt.
#include <assimp/Exporter.hpp>
#include <assimp/scene.h>
#include <algorithm>
#include <cmath>
#include <cstdio>
#include <map>
#include <string>
#include <vector>

namespace {

struct Key
{
    double time;
    double value[3];
};

struct Node
{
    std::string name;
    int parent;
    double rest[3][3]; // translation, rotation, scale
    int boneType;
    std::vector<Key> keys[3];
    std::vector<int> children;
};

struct Clone
{
    std::vector<Node> nodes;
    std::map<std::string, int> byName;
};

int Find(const Clone *cl, const char *name)
{
    auto it = cl->byName.find(name ? name : "");
    return it == cl->byName.end() ? -1 : it->second;
}

// The channel's value at a time: linear between its keys, held before the first and after the last, the rest value
// where it has none.
void Evaluate(const Node &node, int channel, double time, double *out)
{
    const std::vector<Key> &keys = node.keys[channel];
    std::copy(node.rest[channel], node.rest[channel] + 3, out);
    if (keys.empty())
    {
        return;
    }
    auto next = std::lower_bound(keys.begin(), keys.end(), time, [](const Key &k, double t) { return k.time < t; });
    if (next == keys.begin() || next == keys.end())
    {
        const Key &k = next == keys.end() ? keys.back() : *next;
        std::copy(k.value, k.value + 3, out);
        return;
    }
    const Key &a = *(next - 1);
    double f = (time - a.time) / (next->time - a.time);
    for (int i = 0; i < 3; i++)
    {
        out[i] = a.value[i] + (next->value[i] - a.value[i]) * f;
    }
}

// Unity's Euler order: the rotation about z, then x, then y.
aiQuaternion Rotation(const double *euler)
{
    const double rad = M_PI / 180.0;
    aiQuaternion x(aiVector3D(1, 0, 0), (ai_real)(euler[0] * rad));
    aiQuaternion y(aiVector3D(0, 1, 0), (ai_real)(euler[1] * rad));
    aiQuaternion z(aiVector3D(0, 0, 1), (ai_real)(euler[2] * rad));
    return y * x * z;
}

aiVector3D Vector(const double *v)
{
    return aiVector3D((ai_real)v[0], (ai_real)v[1], (ai_real)v[2]);
}

aiNode *BuildNode(const Clone *cl, int index, aiNode *parent)
{
    const Node &node = cl->nodes[index];
    aiNode *n = new aiNode(node.name);
    n->mParent = parent;
    n->mTransformation = aiMatrix4x4(Vector(node.rest[2]), Rotation(node.rest[1]), Vector(node.rest[0]));
    if (!node.children.empty())
    {
        n->mNumChildren = (unsigned)node.children.size();
        n->mChildren = new aiNode *[n->mNumChildren];
        for (unsigned i = 0; i < n->mNumChildren; i++)
        {
            n->mChildren[i] = BuildNode(cl, node.children[i], n);
        }
    }
    return n;
}

void CollectTimes(const Clone *cl, int index, std::vector<double> &times)
{
    const Node &node = cl->nodes[index];
    for (const auto &channel : node.keys)
    {
        for (const Key &k : channel)
        {
            times.push_back(k.time);
        }
    }
    for (int child : node.children)
    {
        CollectTimes(cl, child, times);
    }
}

void WriteJoint(FILE *f, const Clone *cl, int index, int depth, int positionLevel)
{
    const Node &node = cl->nodes[index];
    std::string tab(depth, '\t');
    fprintf(f, "%s%s %s\n%s{\n", tab.c_str(), depth == 0 ? "ROOT" : "JOINT", node.name.c_str(), tab.c_str());
    fprintf(f, "%s\tOFFSET %.6f %.6f %.6f\n", tab.c_str(), node.rest[0][0], node.rest[0][1], node.rest[0][2]);
    bool positions = positionLevel == 1 || (positionLevel == 0 && depth == 0);
    fprintf(f, "%s\tCHANNELS %s\n", tab.c_str(),
            positions ? "6 Xposition Yposition Zposition Yrotation Xrotation Zrotation" : "3 Yrotation Xrotation Zrotation");
    for (int child : node.children)
    {
        WriteJoint(f, cl, child, depth + 1, positionLevel);
    }
    if (node.children.empty())
    {
        fprintf(f, "%s\tEnd Site\n%s\t{\n%s\t\tOFFSET 0.000000 0.000000 0.000000\n%s\t}\n", tab.c_str(), tab.c_str(),
                tab.c_str(), tab.c_str());
    }
    fprintf(f, "%s}\n", tab.c_str());
}

void WriteFrame(FILE *f, const Clone *cl, int index, bool root, int positionLevel, double time)
{
    const Node &node = cl->nodes[index];
    double v[3];
    if (positionLevel == 1 || (positionLevel == 0 && root))
    {
        Evaluate(node, 0, time, v);
        fprintf(f, "%.6f %.6f %.6f ", v[0], v[1], v[2]);
    }
    Evaluate(node, 1, time, v);
    fprintf(f, "%.6f %.6f %.6f ", v[1], v[0], v[2]);
    for (int child : node.children)
    {
        WriteFrame(f, cl, child, false, positionLevel, time);
    }
}

} // namespace

extern "C" {

int TestInt()
{
    return 1;
}

void *CloneAnimator_New(double fps)
{
    return new Clone();
}

void CloneAnimator_Destroy(void *cl)
{
    delete (Clone *)cl;
}

// A node is attached by its parent's name; an empty or unknown parent makes it a top-level node. Setting a name again
// replaces that node's rest transform.
void CloneAnimator_SetNode(void *instance, const char *parentName, const char *nodeName, const double *translation,
                           const double *rotation, const double *scale, int boneType)
{
    Clone *cl = (Clone *)instance;
    int index = Find(cl, nodeName);
    if (index < 0)
    {
        index = (int)cl->nodes.size();
        Node node;
        node.name = nodeName;
        node.parent = Find(cl, parentName);
        cl->nodes.push_back(node);
        cl->byName[node.name] = index;
        if (node.parent >= 0)
        {
            cl->nodes[node.parent].children.push_back(index);
        }
    }
    Node &node = cl->nodes[index];
    const double *values[3] = {translation, rotation, scale};
    for (int c = 0; c < 3; c++)
    {
        std::copy(values[c], values[c] + 3, node.rest[c]);
    }
    node.boneType = boneType;
}

// Keys the channels asked for at a time (milliseconds); a key at a time already keyed replaces it.
void CloneAnimator_AddKey(void *instance, const char *nodeName, double time, const double *translation,
                          const double *rotation, const double *scale, int interpolationType, int applyTranslation,
                          int applyRotation, int applyScale)
{
    Clone *cl = (Clone *)instance;
    int index = Find(cl, nodeName);
    if (index < 0)
    {
        return;
    }
    const double *values[3] = {translation, rotation, scale};
    const int apply[3] = {applyTranslation, applyRotation, applyScale};
    for (int c = 0; c < 3; c++)
    {
        if (!apply[c])
        {
            continue;
        }
        std::vector<Key> &keys = cl->nodes[index].keys[c];
        Key key = {time, {values[c][0], values[c][1], values[c][2]}};
        auto at = std::lower_bound(keys.begin(), keys.end(), time, [](const Key &k, double t) { return k.time < t; });
        if (at != keys.end() && at->time == time)
        {
            *at = key;
        }
        else
        {
            keys.insert(at, key);
        }
    }
}

// Writes the skeleton and its animation as FBX: ASCII for file format 1, binary for the others. The file version is the
// one assimp writes.
void CloneAnimator_Export(void *instance, int fileFormat, const char *filename, const char *fileVersion, int useUnroll,
                          int useKeyReducer, int useResampler, int fps)
{
    Clone *cl = (Clone *)instance;
    aiScene scene;
    scene.mRootNode = new aiNode("RootNode");
    std::vector<aiNode *> top;
    for (size_t i = 0; i < cl->nodes.size(); i++)
    {
        if (cl->nodes[i].parent < 0)
        {
            top.push_back(BuildNode(cl, (int)i, scene.mRootNode));
        }
    }
    if (!top.empty())
    {
        scene.mRootNode->mNumChildren = (unsigned)top.size();
        scene.mRootNode->mChildren = new aiNode *[top.size()];
        std::copy(top.begin(), top.end(), scene.mRootNode->mChildren);
    }

    // Assimp 5.2.5's FBX exporter writes a key's tick value as seconds whatever mTicksPerSecond says, so ticks are
    // seconds here; the FBX SDK's frame rate and its filters are not applied.
    const double ticksPerMs = 0.001;
    std::vector<aiNodeAnim *> channels;
    double duration = 0;
    for (const Node &node : cl->nodes)
    {
        if (node.keys[0].empty() && node.keys[1].empty() && node.keys[2].empty())
        {
            continue;
        }
        aiNodeAnim *channel = new aiNodeAnim();
        channel->mNodeName = node.name;
        const Key *key;
        channel->mNumPositionKeys = (unsigned)node.keys[0].size();
        channel->mPositionKeys = node.keys[0].empty() ? nullptr : new aiVectorKey[node.keys[0].size()];
        for (unsigned i = 0; i < channel->mNumPositionKeys; i++)
        {
            key = &node.keys[0][i];
            channel->mPositionKeys[i] = aiVectorKey(key->time * ticksPerMs, Vector(key->value));
        }
        channel->mNumRotationKeys = (unsigned)node.keys[1].size();
        channel->mRotationKeys = node.keys[1].empty() ? nullptr : new aiQuatKey[node.keys[1].size()];
        for (unsigned i = 0; i < channel->mNumRotationKeys; i++)
        {
            key = &node.keys[1][i];
            channel->mRotationKeys[i] = aiQuatKey(key->time * ticksPerMs, Rotation(key->value));
        }
        channel->mNumScalingKeys = (unsigned)node.keys[2].size();
        channel->mScalingKeys = node.keys[2].empty() ? nullptr : new aiVectorKey[node.keys[2].size()];
        for (unsigned i = 0; i < channel->mNumScalingKeys; i++)
        {
            key = &node.keys[2][i];
            channel->mScalingKeys[i] = aiVectorKey(key->time * ticksPerMs, Vector(key->value));
        }
        for (const auto &keys : node.keys)
        {
            if (!keys.empty())
            {
                duration = std::max(duration, keys.back().time * ticksPerMs);
            }
        }
        channels.push_back(channel);
    }
    if (!channels.empty())
    {
        aiAnimation *anim = new aiAnimation();
        anim->mName = "Take 001";
        anim->mTicksPerSecond = 1;
        anim->mDuration = duration;
        anim->mNumChannels = (unsigned)channels.size();
        anim->mChannels = new aiNodeAnim *[channels.size()];
        std::copy(channels.begin(), channels.end(), anim->mChannels);
        scene.mNumAnimations = 1;
        scene.mAnimations = new aiAnimation *[1];
        scene.mAnimations[0] = anim;
    }

    Assimp::Exporter exporter;
    if (exporter.Export(&scene, fileFormat == 1 ? "fbxa" : "fbx", filename) != AI_SUCCESS)
    {
        fprintf(stderr, "FbxLibrary: %s\n", exporter.GetErrorString());
    }
}

// Writes a BVH of the node named and its descendants: positions for that node only, for every joint or for none as
// positionLevel is 0, 1 or 2; one frame a key time. Returns 1 when written, 0 for an unknown node or an unwritable file.
int CloneAnimator_ExportBVH(void *instance, const char *nodeName, double spf, const char *filename, int positionLevel)
{
    Clone *cl = (Clone *)instance;
    int root = Find(cl, nodeName);
    if (root < 0)
    {
        return 0;
    }
    FILE *f = fopen(filename, "w");
    if (!f)
    {
        return 0;
    }
    std::vector<double> times;
    CollectTimes(cl, root, times);
    std::sort(times.begin(), times.end());
    times.erase(std::unique(times.begin(), times.end()), times.end());

    fprintf(f, "HIERARCHY\n");
    WriteJoint(f, cl, root, 0, positionLevel);
    fprintf(f, "MOTION\nFrames: %zu\nFrame Time: %.6f\n", times.size(), spf);
    for (double time : times)
    {
        WriteFrame(f, cl, root, true, positionLevel, time);
        fprintf(f, "\n");
    }
    return fclose(f) == 0 ? 1 : 0;
}

void CloneAnimator_CreateHead(void *, const char *, const char *) {}
void CloneAnimator_CreateHeadAtNode(void *, const char *, const char *, const char *) {}
void CloneAnimator_AddBlendAnimation(void *, const char *, const char *, float, float) {}
void CloneAnimator_CreateTriangleMeshAtNode(void *, int, const double *, int, const int *, const char *) {}
void CloneAnimator_AppendNormalsToMeshAtNode(void *, const char *, int, int, int, const double *, const int *) {}
void CloneAnimator_AppendUVToMeshAtNode(void *, const char *, int, int, int, const double *, const int *) {}
void CloneAnimator_SetSkeletonAtNode(void *, const char *, const double *, const double *, const double *, int, double) {}
void CloneAnimator_AppendSkinningToMeshAtNode(void *, const char *, int, const char **, const int *, const int *,
                                              const double *) {}
void CloneAnimator_CreateBindPoseForMesh(void *, const char *, int, const char **) {}

}
