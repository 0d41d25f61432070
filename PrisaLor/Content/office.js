// Gemeinsame Helfer der Office-Seiten (Views/*.html binden sie als /Content/office.js ein)
var me = new URLSearchParams(location.search).get('me') || '';

function getJson(url) {
    return fetch(url).then(function (r) { return r.json(); });
}

function postJson(url, body) {
    return fetch(url, {method: 'POST', headers: {'Content-Type': 'application/json'}, body: JSON.stringify(body)})
        .then(function (r) { return r.json(); });
}

// Tabelle der Einträge und Formular an die Speicher- und Lösch-Route; ein Klick auf eine Zeile lädt sie ins Formular.
// s: {title, key, save, remove, reload, fields: [[Name, Beschriftung, text|number|checkbox|select, [[Wert, Text], ...]]]}
function editor(element, s, items) {
    element.innerHTML = '<h3></h3><table border="1"><thead><tr></tr></thead><tbody></tbody></table><form></form>';
    element.querySelector('h3').textContent = s.title;
    var form = element.querySelector('form'), key = 0;
    s.fields.forEach(function (f) {
        element.querySelector('thead tr').insertCell().textContent = f[1];
        var input = document.createElement(f[2] === 'select' ? 'select' : 'input');
        input.name = f[0];
        if (f[2] === 'select') f[3].forEach(function (o) { input.add(new Option(o[1], o[0])); });
        else { input.type = f[2]; input.step = 'any'; }
        var label = document.createElement('label');
        label.append(f[1] + ' ', input, ' ');
        form.append(label);
    });
    form.insertAdjacentHTML('beforeend', '<button type="submit">Speichern</button> <button type="button">Löschen</button> <button type="reset">Neu</button>');
    items.forEach(function (item) {
        var tr = element.querySelector('tbody').insertRow();
        s.fields.forEach(function (f) { tr.insertCell().textContent = item[f[0]]; });
        tr.onclick = function () {
            key = item[s.key];
            s.fields.forEach(function (f) { var i = form.elements[f[0]]; if (i.type === 'checkbox') i.checked = item[f[0]]; else i.value = item[f[0]]; });
        };
    });
    function item() {
        var o = {};
        o[s.key] = key;
        s.fields.forEach(function (f) { var i = form.elements[f[0]]; o[f[0]] = i.type === 'checkbox' ? i.checked : /number|select/.test(i.type) ? +i.value : i.value; });
        return o;
    }
    form.onreset = function () { key = 0; };
    form.onsubmit = function (e) { e.preventDefault(); postJson(s.save, item()).then(s.reload, s.reload); };
    form.querySelector('button[type=button]').onclick = function () { postJson(s.remove, item()).then(s.reload, s.reload); };
}

// Ein Feld je Einstellung eines Modells (Text, Zahl oder Haken); Listen und Objekte werden nicht bearbeitet
function settingsForm(form, model) {
    form.innerHTML = '';
    Object.keys(model).forEach(function (k) {
        var v = model[k];
        if (v !== null && typeof v === 'object') return;
        var input = document.createElement('input');
        input.name = k;
        if (typeof v === 'boolean') { input.type = 'checkbox'; input.checked = v; }
        else { input.type = typeof v === 'number' ? 'number' : 'text'; input.step = 'any'; input.value = v === null ? '' : v; }
        var label = document.createElement('label');
        label.append(k + ' ', input);
        form.append(label, document.createElement('br'));
    });
}

function readSettingsForm(form, model) {
    Array.prototype.forEach.call(form.elements, function (i) { model[i.name] = i.type === 'checkbox' ? i.checked : i.type === 'number' ? +i.value : i.value; });
    return model;
}
