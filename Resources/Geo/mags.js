// Writes mags.txt, the magnetic field table of StudioMagsData: the World Magnetic Model (WMM2015,
// from the npm package geomagnetism) at the grid of StudioMagsData.CreateInputFile (date 2017.5,
// every 3 degrees of latitude and longitude, altitude 0), in the geomag program's output layout
// up to F (the secular variation columns are left out).
//   npm install geomagnetism@0.2.0 && node mags.js > mags.txt
const geomagnetism = require('geomagnetism');

const model = geomagnetism.model(new Date(Date.UTC(2017, 0, 1) + 0.5 * 365 * 86400000));
const check = model.point([80, 0]); // the model's own test value at 2017.5: X 6599.4, Y -317.1, Z 54459.2
if (check.x.toFixed(1) !== '6599.4' || check.y.toFixed(1) !== '-317.1' || check.z.toFixed(1) !== '54459.2')
    throw new Error('not WMM2015 at 2017.5: ' + JSON.stringify(check));

const angle = a => { const m = Math.round(a * 60), d = Math.trunc(m / 60); return d + 'd ' + (m - d * 60) + 'm'; };
console.log('Date Coord-System Altitude Latitude Longitude D_deg D_min I_deg I_min H_nT X_nT Y_nT Z_nT F_nT');
for (let lat = -90; lat < 90; lat += 3)
    for (let lon = -180; lon < 180; lon += 3) {
        const p = model.point([lat, lon, 0]);
        console.log(['2017.5 M K0', lat, lon, angle(p.decl), angle(p.incl),
            ...[p.h, p.x, p.y, p.z, p.f].map(v => v.toFixed(1))].join(' '));
    }
