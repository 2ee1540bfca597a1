# The pose predictor's script (PosePredictor.Predict): python test.py <model file> <input values...>
# Unpickles the model and prints its prediction for the inputs as one line.
import pickle
import sys

with open(sys.argv[1], "rb") as f:
    model = pickle.load(f)
print(model.predict([[float(v) for v in sys.argv[2:]]])[0])
